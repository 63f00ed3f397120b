/*
 * Four colours a status panel can show, Blue through Red.
 */
namespace Raptor.Shared
{
    public enum StatusPanelState
    {
        Blue, Green, Orange, Red
    }
}
