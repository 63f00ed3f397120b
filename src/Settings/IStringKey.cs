/*
 * Supplies the string Key that IControlledCollection requires of every item.
 */
namespace Raptor.Settings
{
    public interface IStringKey
    {
        string Key { get; }
    } //IStringKey
}
