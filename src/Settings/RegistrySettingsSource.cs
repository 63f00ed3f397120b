/*
 * Stores each setting as a value under a per-group subkey of the current user's registry root,
 * either one value per call or as a batch between BeginSaveSettings and EndSaveSettings.
 */
using System;
using Microsoft.Win32;

namespace Raptor.Settings
{
	internal class RegistrySettingsSource : ISettingsSource
	{
		private object locker = new object();

		private const String raptorRootKey = @"Software\BranoNia\Raptor";

		/// <summary>
		/// The subkey held open for a batch: BeginSaveSettings sets it, SaveSetting writes to it,
		/// and EndSaveSettings flushes and closes it.
		/// </summary>
		private RegistryKey key;

		/// <summary>
		/// CreateSubKey opens the group key and creates it if missing; a missing value returns null
		/// rather than a Setting.
		/// </summary>
		public Setting GetSetting(string group, string name, bool isReadOnly)
		{
			object val;
			lock (locker)
			{
				RegistryKey key = Registry.CurrentUser.CreateSubKey(raptorRootKey + "\\" + group, RegistryKeyPermissionCheck.ReadSubTree);
				val = key.GetValue(name, null);
				key.Close();
			}
			if (val == null)
				return null;
			return new Setting(group, name, isReadOnly, val);
		}

		/// <summary>
		/// A null setting or value is ignored; each call opens, writes, flushes and closes its own
		/// key.
		/// </summary>
		public void SetSetting(Setting setting)
		{
			if (setting == null || setting.Value == null)
				return;
			lock (locker)
			{
				RegistryKey key = Registry.CurrentUser.CreateSubKey(raptorRootKey + "\\" + setting.SettingsGroup, RegistryKeyPermissionCheck.ReadWriteSubTree);
				key.SetValue(setting.Name, setting.Value);
				key.Flush();
				key.Close();
			}
		}

		// more efficient to open a single connection to write all items
		public void BeginSaveSettings(string settingsGroup)
		{
			key = Registry.CurrentUser.CreateSubKey(raptorRootKey + "\\" + settingsGroup, RegistryKeyPermissionCheck.ReadWriteSubTree);
		}

		/// <summary>
		/// Needs BeginSaveSettings first and writes to the held key without taking the lock.
		/// </summary>
		public void SaveSetting(Setting setting)
		{
			if (setting == null || setting.Value == null)
				return;
			key.SetValue(setting.Name, setting.Value);
		}

		public void EndSaveSettings()
		{
			if (key != null)
			{
				key.Flush();
				key.Close();
			}
		}
	}
}
