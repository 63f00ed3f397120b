using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using Raptor.Settings;
namespace Raptor.Core
{
    /// <summary>
    /// Keeps three parallel lists (names, file names, descriptions) where index i describes the
    /// same item. They are persisted under SettingGroup, so Folder is rescanned only when its write
    /// time changes.
    /// </summary>
    public abstract class RCManager<T> : SettingsBase where T : IComponentInfo
    {
        /// <summary>
        /// Setting chapter to use, for example: Skin,Language,DLPlugin
        /// </summary>
        private string _settingGroup;
        /// <summary>
        /// Names of the loaded items
        /// </summary>
        private StringCollection _names = new StringCollection();
        /// <summary>
        /// File locations that will be loaded
        /// </summary>
        private StringCollection _fileNames = new StringCollection();
        /// <summary>
        /// Descriptions of the loaded items
        /// </summary>
        private StringCollection _abouts = new StringCollection();
        /// <summary>
        /// Cached item values
        /// </summary>
        private KeyCacheCollection<T> items = new KeyCacheCollection<T>();
        private T _currentItem;
        #region Constructors and destructor
        /// <summary>
        /// Initializes the manager with the given setting chapter and loads the item collection
        /// </summary>
        protected RCManager(string settingsChapter, ISettingsSource source)
            : base(source, settingsChapter)
        {
            _settingGroup = settingsChapter;
            // This runs before any derived constructor body. The Folder, Extention and
            // collection-info overrides must not rely on state set there.
            GetCollection();
        }
        /// <summary>
        /// Used to store latest time stamp about the files, this file is used to determine if anything has been added
        /// to the folder that this manager was initiliazed with.
        /// </summary>
        protected string FolderLwt
        {
            // The value is compared as text with DateTime.ToString output, so it only matches when
            // both strings were made with the same culture.
            get { return (string)GetSetting(_settingGroup, "FolderLastWriteTime", false, ""); }
            set { SetComponentSetting(value, "FolderLastWriteTime"); }
        }
        /// <summary>
        /// Setting chapter to use, for example: Skin,Language,DLPlugin
        /// </summary>
        protected string SettingGroup
        {
            get { return _settingGroup; }
            set { _settingGroup = value; }
        }
        /// <summary>
        /// Number of items in this object
        /// </summary>
        public int Count
        {
            // FillCollections writes this. When the lists are reloaded from settings, the stored
            // value is used as is.
            get { return Convert.ToInt32(GetSetting(_settingGroup, "Count", false,0), CultureInfo.InvariantCulture); }
            set { SetComponentSetting(value, "Count"); }
        }
        /// <summary>
        /// Returns names of the items this object contains
        /// </summary>
        public StringCollection Names
        {
            get
            {
                if (_names == null)
                    _names = LoadCollection("Names");                
                return _names;                
            }
        }
        /// <summary>
        /// Returns file names of the items this object contains
        /// </summary>
        public StringCollection FileNames
        {
            get
            {
                if (_fileNames == null)
                    _fileNames = LoadCollection("FileNames");                
                return _fileNames;
            }
        }
        /// <summary>
        /// Returns descriptions of the items this object contains
        /// </summary>
        public StringCollection Descriptions
        {
            get
            {
                if (_abouts == null)
                    _abouts = LoadCollection("Descriptions");
                return _abouts;
            }
        }
        /// <summary>
        /// Returns currently selected item
        /// </summary>
        public T CurrentItem
        {
            get{ return _currentItem; }
        }
        #endregion
        #region Public Methods
        public bool GetCollection()
        {
            return GetCollection(false, true);
        }
        public bool GetCollection(bool ignoreWriteTime)
        {
            return GetCollection(ignoreWriteTime, true);
        }
        /// <summary>
        /// If the folder's last write time equals the stored one, the lists are reloaded from
        /// settings. Otherwise Folder is rescanned for Extention files. Failures return false only
        /// when throwError is false.
        /// </summary>
        public virtual bool GetCollection(bool ignoreWriteTime, bool throwError)
        {
            string[] fileNames;
            string folderLwt;
            try
            {
                // Any failure here, including one from LoadCollections, is rethrown as IOException
                // so the outer handler sees it.
                try
                {
                    folderLwt = Directory.GetLastWriteTime(Application.StartupPath +
                        @"\" + Folder).ToString();
                    if (ignoreWriteTime == false)
                    {
                        if (folderLwt == FolderLwt)
                        {
                            LoadCollections(); // load from settings
                            return true;
                        }
                    }
                    fileNames = Directory.GetFiles(Application.StartupPath +
                        @"\" + Folder, Extention, SearchOption.TopDirectoryOnly);
                }
                catch (Exception)
                {
                    throw new IOException("CantGetFileList");
                }
                // An empty folder takes the same path as a read failure, because
                // FileNotFoundException is an IOException.
                if (fileNames.Length == 0)
                    throw new FileNotFoundException("NoItemsInFolder");
                FillCollections(fileNames);
                SaveCollections();
                // The timestamp is stored only after the lists are filled and saved. If anything
                // above throws, the old value stays and the next call rescans.
                FolderLwt = folderLwt;
            }
            catch (IOException ioe)
            {
                if (throwError)
                {
                    throw new IOException("CantGetCollection", ioe);
                }
                else
                    return false;
            }
            return true;
        }
        public string GetFileName(string name)
        {
            return GetFileName(name, true, true);
        }
        public string GetFileName(string name, bool autoSelect)
        {
            return GetFileName(name, autoSelect, true);
        }
        /// <summary>
        /// Relies on the lists staying aligned; with duplicate names, the first one wins. An
        /// unknown name maps to the first file when autoSelect is set. Otherwise, or with an empty
        /// list, the failure becomes FileNotFoundException or null.
        /// </summary>
        public virtual string GetFileName(string name, bool autoSelect, bool throwError)
        {
            int index;
            try
            {
                index = _names.IndexOf(name);
                if (index == -1)
                {
                    if (autoSelect)
                        index = 0;
                }
                return _fileNames[index];
            }
            catch (Exception e)
            {
                if (throwError)
                    throw new FileNotFoundException("FileNotFound", name, e);
                else
                    return null;
            }
        }
        public T Load(string fileName)
        {
            return Load(fileName, true);
        }
        /// <summary>
        /// Only FileLoadException is handled; other exceptions from LoadModule propagate.
        /// </summary>
        public virtual T Load(string fileName, bool throwError)
        {
            try
            {
                return LoadModule(fileName);                
            }
            catch(FileLoadException e)
            {
                if (throwError)
                    throw new FileLoadException("CantLoadFile", fileName, e);
                else
                    return default(T);
            }
        }
        /// <summary>
        /// Changes current item with the given one, if any error occurs( file load errors)
        /// then current item is not changed
        /// </summary>
        /// <param name="name"></param>
        public void SelectItem(string name)
        {
            SelectItem(name, true);
        }
        /// <summary>
        /// Changes current item with the given one
        /// </summary>
        /// <param name="name"></param>
        /// <param name="undoOnError"></param>
        public void SelectItem(string name, bool undoOnError)
        {
            T old = _currentItem;
            try
            {
                if (items.Contains(name) == false)
                {
                    _currentItem = Load(GetFileName(name));
                    items.Add(_currentItem);
                }
                else
                {
                    _currentItem = items[name];
                }                
                // current item is changed set name
                Name = _currentItem.Name;
            }
            catch (FileLoadException)
            {
                if (undoOnError)
                    _currentItem = old;
            }
        }
        #endregion
        #region Abstract methods
        protected abstract void SetCollectionInfo(T item);
        protected abstract void SaveCollectionInfo();
        protected abstract void LoadCollectionInfo();
        protected abstract T LoadModule(string fileName);
        #endregion
        #region Private methods
        /// <summary>
        /// A file that fails with FileLoadException is skipped in all three lists at once, which
        /// keeps the indices aligned. SetCollectionInfo only sees items that loaded.
        /// </summary>
        private void FillCollections(string[] files)
        {
            T item;
            _names.Clear();
            _fileNames.Clear();
            _abouts.Clear();
            for (int i = 0; i < files.Length; i++)
            {
                try
                {
                    item = Load(files[i]);
                }
                catch (FileLoadException)
                {
                    continue;
                }
                _names.Add(item.Name);
                _fileNames.Add(files[i]);
                _abouts.Add(item.About);                
                SetCollectionInfo(item);
            }
            // Counts loaded items, not files found: 5 files with 1 load failure gives 4.
            Count = _names.Count;
        }
        private void SaveCollections()
        {
            SaveCollection("Names", _names);
            SaveCollection("FileNames", _fileNames);
            SaveCollection("Descriptions", _abouts);
            // Saved after the shared lists, matching LoadCollections, which loads it last.
            SaveCollectionInfo();
        }
        private void LoadCollections()
        {
            _names = LoadCollection("Names");
            _fileNames = LoadCollection("FileNames");
            _abouts = LoadCollection("Descriptions");
            LoadCollectionInfo();
        }
        protected void SetComponentSetting(object value, string name)
        {
            SetSetting(_settingGroup, name, value);
        }
        public static string[] CollectionToArray(StringCollection value)
        {
            string[] newItems = new string[value.Count];
            for (int i = 0; i < value.Count; i++)
            {
                newItems[i] = value[i];
            }
            return newItems;
        }
        /// <summary>
        /// A missing setting yields an empty collection, never null.
        /// </summary>
        protected StringCollection LoadCollection(string name)
        {
            StringCollection col = new StringCollection();
            string[] loadedItems = (string[])GetSetting(_settingGroup, name, false, null);
            if (loadedItems != null)
            {
                col.AddRange(loadedItems);
            }
            return col;
        }
        protected void SaveCollection(string name, StringCollection value)
        {
            SetComponentSetting(CollectionToArray(value), name);
        }
        #endregion
        #region Abstract properties
        /// <summary>
        /// File reading location
        /// </summary>
        public abstract string Folder { get; set; }
        /// <summary>
        /// Name to use
        /// </summary>
        public abstract string Name { get; set; }
        /// <summary>
        /// Type of files will be looked for
        /// </summary>
        protected abstract string Extention { get; set; }
        #endregion
    }
}
