/*
 * Holds one named value within a settings group, keyed as group/name, and tracks changes so
 * SettingsCollection writes back only modified values.
 */
using System;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Security;

namespace Raptor.Settings
{
	public class Setting : IStringKey
	{
		private bool _modified;
		private bool _readOnly;
		private String _name;
		private String _group;
		private object _value;

		/// <summary>
		/// Throws SecurityException unless SecurityCheck.Unlocked is true. Every instance starts
		/// unmodified, even when it is given an initial value.
		/// </summary>
		protected void Initialize(String group, String name, bool readOnly)
		{
			if (!SecurityCheck.Unlocked)
				throw new SecurityException();
			this._group = group;
			this._name = name;
			this._readOnly = readOnly;
			this._modified = false;
		}

		public Setting(String group, String name)
		{
			Initialize(group, name, false);
		}

		public Setting(String group, String name, bool readOnly, object value)
		{
			Initialize(group, name, readOnly);
			this._value = value;
		}

		public String SettingsGroup
		{
			get { return this._group; }
		}

		public String Name
		{
			get { return this._name; }
		}

		public object Value
		{
			get { return this._value; }
			// Writes to a read-only setting are silently ignored; any accepted write sets the
			// modified flag, even if the value is the same.
			set
			{
				if (!this._readOnly)
				{
					this._value = value;
					this._modified = true;
				}
			}
		}

		/// <summary>
		/// Must match the group + "/" + name key that SettingsCollection builds when it looks
		/// settings up.
		/// </summary>
		public String Key
		{
			get { return this._group + "/" + this._name; }
		}

		public bool IsModified
		{
			get { return this._modified; }
			set { this._modified = value; }
		}

		public bool IsReadOnly
		{
			get { return this._readOnly; }
		}
	}
}
