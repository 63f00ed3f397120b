/*
 * Gives the program one shared set of settings sections over a single settings source. The source
 * and each section are created lazily on first access and cached in static fields. SaveToSource
 * closes every section that has been created so far. A section created while the source is still
 * null keeps that null source, because the cache is never replaced.
 */
namespace Raptor.Settings
{
    public static class RaptorSettings
    {
        private static ISettingsSource source;

        public static ISettingsSource Source
        {
            get
            {
                // The registry source is created only once SecurityCheck.Unlocked is true, and
                // until then this returns null.
                if (SecurityCheck.Unlocked && source == null)
                {
                    source = new RegistrySettingsSource();
                }

                return source;
            }
        }

        #region Settings Sections

        /// <summary> Настройки соединения. </summary>
        public static ConnectionSettings Connection
        {
            get
            {
                if (_conSet == null)
                {
                    // Caches the section on first use; later calls return the same object even if
                    // Source has changed since.
                    _conSet = new ConnectionSettings(Source);
                }

                return _conSet;
            }
        }

        /// <summary> Настройки звука </summary>
        public static SoundSettings Sound
        {
            get
            {
                if (_soundSet == null)
                {
                    _soundSet = new SoundSettings(Source);
                }

                return _soundSet;
            }
        }

        /// <summary> Настройки таблицы </summary>
        public static TableSettings Table
        {
            get
            {
                if (_tableSet == null)
                {
                    _tableSet = new TableSettings(Source);
                }

                return _tableSet;
            }
        }

        /// <summary> Настройки дозвона </summary>
        public static DialerSettings Dialer
        {
            get
            {
                if (_dialerSet == null)
                {
                    _dialerSet = new DialerSettings(Source);
                }

                return _dialerSet;
            }
        }

        /// <summary> Прочие настройки </summary>
        public static MainSettings Main
        {
            get
            {
                if (_mainSet == null)
                {
                    _mainSet = new MainSettings(Source);
                }

                return _mainSet;
            }
        }

        #endregion

        /// <summary> Сохранить все настройки в источник. </summary>
        public static void SaveToSource()
        {
            // Only sections already created are closed, and sections never read are not created
            // here.
            if (_conSet != null)
            {
                _conSet.Close();
            }

            if (_soundSet != null)
            {
                _soundSet.Close();
            }

            if (_tableSet != null)
            {
                _tableSet.Close();
            }

            if (_dialerSet != null)
            {
                _dialerSet.Close();
            }

            if (_mainSet != null)
            {
                _mainSet.Close();
            }
        }

        // Объекты настроек.
        private static ConnectionSettings _conSet;
        private static SoundSettings _soundSet;
        private static TableSettings _tableSet;
        private static DialerSettings _dialerSet;
        private static MainSettings _mainSet;
    }
}
