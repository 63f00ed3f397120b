/*
 * Gives the program one shared instance of each core service, including language, skin and
 * download-plugin managers, the main table, the dialer, the download core and sound support. Each
 * instance is built on the first read of its property and reused after that. Exit then shuts down
 * only the instances that were actually created.
 */
using Raptor.Settings;

namespace Raptor.Core
{
    public static class RaptorCore
    {
        /// <summary>
        /// Each field stays null until its property is first read, and Exit relies on that null to
        /// skip services that were never used.
        /// </summary>
        private static LanguageManager _langManager;
        private static SkinManager _skinManager;
        private static DLPluginManager _dLPluginManager;
        private static Table _mainTable;
        private static Dialer _dialer;
        private static DownCore _dCore;
        private static SoundSupport _sound;
        /// <summary>
        /// The value of RaptorSettings.Source at the first read is the one this manager keeps, and
        /// every later read returns that same instance.
        /// </summary>
        public static LanguageManager LanguageManager
        {
            get
            {
                if (_langManager == null)
                    _langManager = new LanguageManager(RaptorSettings.Source);
                return _langManager;
            }
        }
        public static SkinManager SkinManager
        {
            get
            {
                if (_skinManager == null)
                    _skinManager = new SkinManager(RaptorSettings.Source);
                return _skinManager;
            }
        }
        public static DLPluginManager DLPluginManager
        {
            get
            {
                if (_dLPluginManager == null)
                    _dLPluginManager = new DLPluginManager(RaptorSettings.Source);
                return _dLPluginManager;
            }
        }
        public static Table MainTable
        {
            get
            {
                if (_mainTable == null)
                    _mainTable = new Table();
                return _mainTable;
            }
        }
        public static Dialer Dialer
        {
            get
            {
                if (_dialer == null)
                    _dialer = new Dialer();
                return _dialer;
            }
        }
        public static DownCore DownCore
        {
            get
            {
                if (_dCore == null)
                    _dCore = new DownCore();
                return _dCore;
            }
        }
        public static SoundSupport Sounds
        {
            get
            {
                if (_sound == null)
                    _sound = new SoundSupport();
                return _sound;
            }
        }
        /// <summary>
        /// Only services that already exist are handled here, so calling Exit never constructs one,
        /// and the main table saves its items rather than being closed.
        /// </summary>
        public static void Exit()
        {
            if (_langManager != null)
                _langManager.Close();
            if (_skinManager != null)
                _skinManager.Close();
            if (_dLPluginManager != null)
                _dLPluginManager.Close();
            if (_mainTable != null)
                _mainTable.SaveItems();
            if (_dialer != null)
                _dialer.Dispose();
            if (_dCore != null)
                _dCore.Exit();
        }
    }
}
