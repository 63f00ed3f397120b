/*
 * Caches settings by group/name in front of an ISettingsSource. A read that misses the cache goes
 * to the source and caches the result. SaveItems writes back only modified entries and opens one
 * batch per group.
 */
using System;
using System.Collections.ObjectModel;

namespace Raptor.Settings
{
	// La clase que guarda toda la información de las opciones

	// acceso simple por nombre

	internal class SettingsCollection : KeyedCollection<string, Setting>, IControlledCollection<Setting>
	{
		private ISettingsSource _source;

		public SettingsCollection(ISettingsSource source)
		{
			this._source = source;
		}

		/// <summary>
		/// A cached value is used before the source. The result is null when neither the cache nor
		/// the source has the value.
		/// </summary>
		public object GetSetting(string group, string name, bool readOnly)
		{
			string key = group + "/" + name;
			Setting item = GetItem(key);
			if (item == null)
			{
				item = _source.GetSetting(group, name, readOnly);
				if (item == null)
					return null;
				SetItem(item);
			}
			return item.Value;
		}

		public Setting GetItem(string key)
		{
			if (Contains(key))
				return this[key];
			else
				return null;
		}

		/// <summary>
		/// An existing entry keeps its object and takes the new value when the references differ;
		/// for a read-only entry the assignment is ignored.
		/// </summary>
		public void SetItem(Setting item)
		{
			string key = GetKeyForItem(item);
			if (!Contains(key))
				Add(item);
			else
			{
				if (this[key].Value != item.Value)
					this[key].Value = item.Value;
			}
		}

		/// <summary>
		/// Only adjacent entries share a batch, so a group that appears again later is reopened.
		/// The finally closes the last batch even if a write throws.
		/// </summary>
		public void SaveItems()
		{
			if (this.Count == 0)
				return;
			// More efficient to open a single connection to write all items of a group
			_source.BeginSaveSettings(this[0].SettingsGroup);
			try
			{
				for (int i = 0; i < this.Count; i++)
				{
					if (i > 0 && this[i].SettingsGroup != this[i - 1].SettingsGroup)
					{
						_source.EndSaveSettings();
						_source.BeginSaveSettings(this[i].SettingsGroup);
					}
					if (this[i].IsModified == true)
						_source.SaveSetting(this[i]);
				}
			}
			finally
			{
				_source.EndSaveSettings();
			}
		}

		public void RemoveItem(string key)
		{
			this.Remove(key);
		}

		protected override String GetKeyForItem(Setting item)
		{
			return item.Key;
		}
	}
}
