/*
 * Save folder choices: My Documents, the last one selected, or a custom folder.
 */
namespace Raptor.Shared
{
    public enum SaveFolderType
    {
        MyDocuments,
        LastSelected,
        Custom
    } //SaveFolderType
}
