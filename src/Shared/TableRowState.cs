/*
 * States a table row can be in, from Downloading to Completed or Error.
 */
namespace Raptor.Shared
{
    public enum TableRowState
    {
        Downloading,
        Waiting,
        Stopped,
        Completed,
        Error
    }
}
