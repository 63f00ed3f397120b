namespace Raptor.Shared
{
    using System.Security.Permissions;
}
