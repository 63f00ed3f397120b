/*
 * Keeps components in insertion order and finds them by Name, with an IndexOf that returns -1 for
 * a missing key instead of throwing.
 */
using System;
using System.Collections.ObjectModel;

namespace Raptor.Core
{
    internal class KeyCacheCollection<T> : KeyedCollection<string, T>
       where T : IComponentInfo
    {
        #region Overrides

        /// <summary>
        /// Two items with the same Name cannot both be added, because KeyedCollection rejects a
        /// duplicate key.
        /// </summary>
        protected override string GetKeyForItem(T item)
        {
            return item.Name;
        }

        #endregion

        /// <summary>
        /// Fetches the item through the keyed indexer, then asks the list for its position; a null
        /// key returns early because the indexer throws on null.
        /// </summary>
        public Int32 IndexOf(String key)
        {
            if (key == null) return -1;
            try
            {
                T value = base[key];
                return base.IndexOf(value);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                return -1;
            }

        }//IndexOf
    } //KeyCacheCollection
}
