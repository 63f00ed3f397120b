/*
 * Components expose a Name, which KeyCacheCollection uses as each item's key, plus About text.
 */
namespace Raptor.Core
{
    public interface IComponentInfo
    {
        string Name { get; }

        string About { get; }
    } //IComponentInfo
}
