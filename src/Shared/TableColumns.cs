/*
 * Columns of the download table, from file name and status through URL, folder and comment.
 */
namespace Raptor.Shared
{
    public enum TableColumns
    {
        FileName,
        Status,
        FileSize,
        Received,
        Percentage,
        Speed,
        Elapsed,
        Remaining,
        URL,
        Folder,
        Comment
    } //TableColumns
}
