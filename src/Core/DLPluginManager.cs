/*
 * Keeps the downloader plugins held by the base manager together with a keyword list kept in step
 * with them by index, so the keyword at position i belongs to Names[i] and FileNames[i]. A
 * download link is matched against these keywords by plain substring search, either to select a
 * plugin or to find its file. LoadModule turns such a file into a plugin instance. The keyword
 * list is filled per item through SetCollectionInfo and is saved or reloaded as the "Keywords"
 * collection through the overrides the base calls.
 */
namespace Raptor.Core
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Reflection;

    using Raptor.Shared;
    using Raptor.Settings;

    /// <summary>
    /// Менеджер плагинов для даунлоадера
    /// </summary>
    public sealed class DLPluginManager : RCManager<IDLPlugin>
    {
        /// <summary>
        /// Starts empty; LoadCollectionInfo replaces it with the stored list.
        /// </summary>
        private StringCollection _keywords = new StringCollection();
        public StringCollection Keywords
        {
            get
            {
                // Only null if a load returned null, in which case the stored list is read again
                // on demand.
                if (_keywords == null)
                {
                    _keywords = LoadCollection("Keywords");
                }

                return _keywords;
            }
        }

        // Конструктор
        public DLPluginManager(ISettingsSource source)
            : base("DLPlugin", source)
        {
        }

        /// <summary> Выбирает подходящий плагин по ссылке на файл, если он найден. </summary>
        public void SelectDLPlugin(string link)
        {
            string key = null;
            for (int i = 0; i < Count; i++)
            {
                if (link.Contains(_keywords[i]))
                {
                    key = Names[i];
                }
            }

            // When nothing matches, the current selection is left as it is.
            if (key != null)
            {
                SelectItem(key, false);
            }
        }

        /// <summary> Возвращает имя файла по ссылке. Бросает исключение если плагин не найден. </summary>
        public string GetFileNameByLink(string link)
        {
            return GetFileNameByLink(link, true);
        }

        /// <summary> Возвращает имя файла по ссылке. </summary>
        public string GetFileNameByLink(string link, bool throwError)
        {
            // Returns on the first matching index, so here the earliest keyword wins.
            for (int i = 0; i < Count; i++)
            {
                if (link.Contains(_keywords[i]))
                {
                    return FileNames[i];
                }
            }

            // With no match, the caller chooses between an exception and a null result.
            if (throwError)
            {
                throw new FileNotFoundException("DLPluginNotFound");
            }
            else
            {
                return null;
            }
        }

        protected override void SetCollectionInfo(IDLPlugin item)
        {
            // Appends, so each keyword's index follows the order in which the base adds items.
            _keywords.Add(item.Keyword);
        }

        protected override void SaveCollectionInfo()
        {
            SaveCollection("Keywords", _keywords);
        }

        protected override void LoadCollectionInfo()
        {
            _keywords = LoadCollection("Keywords");
        }

        protected override IDLPlugin LoadModule(string fileName)
        {
            try
            {
                // Загружаем определения типов плагина
                Assembly assembly = Assembly.LoadFrom(fileName);

                // Получаем все типы из этой сборки
                Type[] types = assembly.GetTypes();

                // и ищем среди них плагин с интерфейсом IDLPlugin
                for (int i = 0; i < types.Length; i++)
                {
                    // IsAbstract also excludes interfaces, so only concrete types implementing
                    // IDLPlugin reach CreateInstance, which needs a public parameterless
                    // constructor.
                    if (types[i].IsAbstract || !typeof(IDLPlugin).IsAssignableFrom(types[i]))
                        continue;
                    IDLPlugin plugin = assembly.CreateInstance(types[i].FullName) as IDLPlugin;

                    // The first type that yields an instance is returned, and later plugin types
                    // in the same assembly are ignored.
                    if (plugin != null)
                    {
                        return plugin;
                    }
                }

                // Reached when no usable type exists; the catch below wraps it like any other load
                // error.
                throw new BadImageFormatException();
            }
            catch (Exception e)
            {
                // Callers therefore see FileLoadException for every failure, with the original
                // error as the inner exception.
                throw new FileLoadException("CantLoadDLPlugin", fileName, e);
            }
        }

        #region IManager Members

        public override string Folder
        {
            get
            {
                // Falls back to "DLPlugin" when no folder is stored.
                return (string)GetSetting(SettingGroup, "Folder", false, "DLPlugin");
            }

            set
            {
                SetComponentSetting(value, "Folder");
            }
        }

        public override string Name
        {
            get
            {
                // Has no default, so this is null when no name is stored.
                return (string)GetSetting(SettingGroup, "Name", false, null);
            }

            set
            {
                SetComponentSetting(value, "Name");
            }
        }

        protected override string Extention
        {
            get
            {
                // The default "*.dlp" is used when nothing is stored.
                return (string)GetSetting(SettingGroup, "Extention", false, "*.dlp");
            }

            set
            {
                SetComponentSetting(value, "Extention");
            }
        }

        #endregion
    }
}
