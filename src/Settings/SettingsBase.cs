using System.Security;

namespace Raptor.Settings
{
    /// <summary>
    /// Base for settings classes. Each one reads and writes named values in one SettingsCollection,
    /// and the short overloads use a default group. Every access to the collection goes through one
    /// lock.
    /// </summary>
    public abstract class SettingsBase
    {
        private SettingsCollection _settings;
        /// <summary>
        /// Default setting group, used with GetSetting(string name) and SetSetting(string name, object value)
        /// </summary>
        private string _group;
        
        protected string Group
        {
            get { return _group; }
            set { _group = value; }
        }
        /// <summary>
        /// Guards _settings so that lookups, stored defaults and saving never interleave across
        /// threads.
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// This constructor throws SecurityException if the security check is not unlocked
        /// </summary>
        /// <param name="source"></param>
        /// <param name="group"></param>
        protected SettingsBase(ISettingsSource source, string group)
        {
            // Checked before the collection is built, so nothing is created from source while
            // locked.
            if (!SecurityCheck.Unlocked)
                throw new SecurityException();
            _settings = new SettingsCollection(source);
            _group = group;            
        }
        /// <summary>
        /// Stores the setting in the given group and marks it as modified
        /// </summary>
        /// <param name="value"></param>
        public void SetSetting(string group, string name, object value)
        {
            // Built outside the lock because only the collection update needs it.
            Setting setting = new Setting(group, name, false, value);
            setting.IsModified = true;
            lock (locker)
            {
                _settings.SetItem(setting);
            }
        }
        /// <summary>
        /// Gets setting from settings manager, if the setting is not found the default value is stored and returned.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public object GetSetting(string group, string name, bool readOnly, object defaultValue)
        {
            object val;
            lock (locker)
            {
                // A stored null counts as missing, so the default is returned and stored again.
                val = _settings.GetSetting(group, name, readOnly);
                if (val == null)
                {
                    val = defaultValue;
                    // The default is written back and marked modified, so the first read of a new
                    // key adds it to the collection. With a null default, a null entry is stored.
                    Setting setting = new Setting(group, name, readOnly, defaultValue);
                    setting.IsModified = true;
                    _settings.SetItem(setting);
                }
            }
            return val;
        }
        /// <summary>
        /// Stores the setting in the default group and marks it as modified
        /// </summary>
        /// <param name="value"></param>
        protected void SetSetting(string name, object value)
        {
            SetSetting(_group, name, value);
        }
        /// <summary>
        /// Gets setting from the default group, if the setting is not found the default value is stored and returned.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        protected object GetSetting(string name, bool isReadOnly, object defaultValue)
        {
            return GetSetting(_group, name, isReadOnly, defaultValue);
        }
        public virtual void Close()
        {
            // Saving under the same lock keeps concurrent sets from changing the collection
            // mid-save.
            lock (locker)
            {
                _settings.SaveItems();
            }
        }
    }
}
