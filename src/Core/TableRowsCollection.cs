/*
 * Stores table rows keyed by their Link, so a row can be found by its download link.
 */
using System;
using System.Collections.ObjectModel;

namespace Raptor.Core
{
    [Serializable]
    public class TableRowsCollection : KeyedCollection<string, TableRow>
    {
        protected override string GetKeyForItem(TableRow item)
        {
            return item.Link;
        }

        public TableRow GetTableRow(string key)
        {
            TableRow found = null;
            // The lookup dictionary stays null until the first item is added, so an empty
            // collection returns null; a null key throws ArgumentNullException.
            if (Dictionary != null)
                Dictionary.TryGetValue(key, out found);
            return found;
        }

        public void ChangeKey(TableRow item, string newKey)
        {
            // Updates the lookup key of a row that is already in the collection.
            ChangeItemKey(item, newKey);
        }
    }
}
