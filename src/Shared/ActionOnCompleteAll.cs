/*
 * Power actions to take once all jobs finish, or NoAction.
 */
namespace Raptor.Shared
{
    public enum ActionOnCompleteAll
    {
        ShutDown,
        Hibernate,
        StandBy,
        NoAction
    } //ActionOnCompleteAll
}
