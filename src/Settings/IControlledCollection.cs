/*
 * Contract for string-keyed items that can be fetched, stored, removed, and saved together.
 */
namespace Raptor.Settings
{
    public interface IControlledCollection<T>
        where T : IStringKey
    {
        T GetItem(string key);

        void SetItem(T item);

        void SaveItems();

        void RemoveItem(string key);
    } //IControlledCollection
}
