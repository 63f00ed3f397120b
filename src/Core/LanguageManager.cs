using System.Resources;
using System.Windows.Forms;
using Raptor.Settings;

namespace Raptor.Core
{
    /// <summary>
    /// Keeps the language choice and the language file location as settings. Each module is a
    /// Language that is read from its file.
    /// </summary>
    public sealed class LanguageManager : RCManager<Language>
    {
        #region Constructors and destructor
        public LanguageManager(ISettingsSource source)
            : base("Language", source)
        { }
        #endregion
        #region Private implementations
        /// <summary>
        /// Left empty because this manager keeps no collection info of its own. The same applies to
        /// the two overrides below.
        /// </summary>
        protected override void SetCollectionInfo(Language item)
        {
            //used just for iheriting
        }
        protected override void SaveCollectionInfo()
        {
            //used just for iheriting
        }
        protected override void LoadCollectionInfo()
        {
            //used just for iheriting
        }
        /// <summary>
        /// Returns a new Language loaded from fileName. Any exception from Load passes to the
        /// caller.
        /// </summary>
        protected override Language LoadModule(string fileName)
        {
            Language lang = new Language();
            lang.Load(fileName);
            return lang;
        }
        #endregion
        #region Public properties
        /// <summary>
        /// Files that cotains language info location, relative to application path
        /// </summary>
        public override string Folder
        {
            // Falls back to "Language" when no value is stored.
            get { return (string)GetSetting(SettingGroup, "Folder", false, "Language"); }
            set { SetComponentSetting(value, "Folder"); }
        }
        /// <summary>
        /// Determines which language to use
        /// </summary>
        public override string Name
        {
            // Falls back to "English" when no value is stored.
            get { return (string)GetSetting(SettingGroup, "Name", false, "English"); }
            set { SetComponentSetting(value, "Name"); }
        }
        /// <summary>
        /// Wildcard that represents Language files
        /// </summary>
        protected override string Extention
        {
            // This is a wildcard pattern, not a bare extension, so the default keeps the leading
            // "*.".
            get { return (string)GetSetting(SettingGroup, "Extention", false, "*.lng"); }
            set { SetComponentSetting(value, "Extention"); }
        }

        #endregion
    }
}
