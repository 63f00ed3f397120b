/*
 * Exposes the application's general options as typed properties over the "Root" section of a
 * settings source. Each getter fetches one key, converts it with the invariant culture and falls
 * back to a per-property default. Setters store the value, with enums written as their integer
 * value. LaunchOnStartup is the one exception: it is static and works directly on the current
 * user's Windows Run registry key instead of the settings source.
 */
using System;
using Raptor.Shared;
using Microsoft.Win32;
using System.Globalization;
using System.Windows.Forms;

namespace Raptor.Settings
{
    public class MainSettings : SettingsBase
    {
        /// <summary>
        /// Stored key names; several differ from their property names, so renaming a property or a
        /// key must keep the other in step or saved values are lost.
        /// </summary>
        private const string _toolBar = "ToolBar";
        private const string _minimizeOnStartup = "MinimizeOnStartup";
        private const string _minimizeOnFormClosing = "MinimizeOnFormClosing";
        private const string _autoDownloadOnStartup = "AutoDownloadOnStartup";
        private const string _confirmationOnExit = "ConfirmationOnExit";
        private const string _confirmationOnDelete = "ConfirmationOnDelete";
        private const string _confirmationOnDeleteAll = "ConfirmationOnDeleteAll";
        /// <summary>
        /// Stored as "RASRedialOnConnectionLost", read by RasRedialOnConnectionLost.
        /// </summary>
        private const string _redialOnConnectionLost = "RASRedialOnConnectionLost";
        private const string _redialOnDownloadCompleted = "RASRedialOnDownloadCompleted";
        private const string _reloadErrors = "ReloadErrors";
        private const string _deleteEntries = "DeleteEntries";
        private const string _checkForUpdate = "CheckForUpdate";
        /// <summary>
        /// The key is "DisplayIcon" although the property is DisplayTrayIcon.
        /// </summary>
        private const string _displayTrayIcon = "DisplayIcon";
        private const string _displaySplashScreenOnStartup = "DisplaySplashScreenOnStartup";
        private const string _activeInstance = "ActiveInstance";
        private const string _folderToSaveType = "FolderToSaveType";
        private const string _saveToFolder = "SaveToFolder";
        private const string _lastSelectedFolder = "LastSelectedFolder";
        private const string _useUserLog = "UseUserLog";
        private const string _useRaptorEventsLog = "UseRaptorEventsLog";
        private const string _userLogFile = "UserLogFile";
        private const string _raptorEventsLogFile = "RaptorEventsLogFile";
        private const string _userLogAge = "UserLogAge";
        private const string _raptorEventsLogAge = "RaptorEventsLogAge";
        private const string _updateSlot = "UpdateSlot";
        private const string _actionOnCompleteAll = "ActionOnCompleteAll";
        private const string _floatingBoxOnError = "FloatingBoxOnError";
        private const string _floatingBoxOnCompleted = "FloatingBoxOnCompleted";
        private const string _floatingBoxOnCompletedAll = "FloatingBoxOnCompletedAll";
        private const string _lastLocationX = "LastLocationX";
        private const string _lastLocationY = "LastLocationY";
        private const string _lastSizeX = "LastSizeX";
        private const string _lastSizeY = "LastSizeY";

        /// <summary>
        /// All keys of this class live in the "Root" section.
        /// </summary>
        public MainSettings(ISettingsSource source) :
            base(source, "Root") { }

        public bool ToolBar
        {
            get
            {
                // The toolbar option defaults to true.
                return Convert.ToBoolean(GetSetting(_toolBar, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_toolBar, value);
            }
        }


        /// <summary>
        /// Static because it does not use the settings source. It reflects whether the Run key
        /// holds a "Raptor" value equal to the current executable path.
        /// </summary>
        public static bool LaunchOnStartup
        {
            get
            {
                using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    // Matches only the exact current executable path; a value pointing anywhere
                    // else counts as off.
                    if ((string)run.GetValue("Raptor") == Application.ExecutablePath)
                    {
                        return true;
                    }
                    // Reading has a side effect: a non-matching "Raptor" value is deleted. With
                    // throwOnMissingValue set to false, a missing value causes no exception.
                    // Example: after the executable is moved, the first read removes the old entry
                    // and returns false.
                    run.DeleteValue("Raptor", false);
                    return false;
                }
            }
            set
            {
                using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    if (value == true)
                    {
                        // Registers the current executable path, overwriting any earlier "Raptor"
                        // value.
                        run.SetValue("Raptor", Application.ExecutablePath);
                    }
                    else
                    {
                        // Deleting with false as the second argument means turning it off when it
                        // is already off does not throw.
                        run.DeleteValue("Raptor", false);
                    }
                }
            }
        }

        public bool MinimizeOnStartup
        {
            get
            {
                // Defaults to false, so the window opens normally unless the user changed it.
                return Convert.ToBoolean(GetSetting(_minimizeOnStartup, false, false), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_minimizeOnStartup, value);
            }
        }
        public bool MinimizeOnFormClosing
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_minimizeOnFormClosing, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_minimizeOnFormClosing, value);
            }
        }
        public bool AutoDownloadOnStartup
        {
            get
            {
                // Defaults to false, so downloads do not begin on their own at startup.
                return Convert.ToBoolean(GetSetting(_autoDownloadOnStartup, false, false), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_autoDownloadOnStartup, value);
            }
        }

        public bool ConfirmationOnExit
        {
            get
            {
                // Defaults to true, as do the delete confirmations below.
                return Convert.ToBoolean(GetSetting(_confirmationOnExit, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_confirmationOnExit, value);
            }
        }

        public bool ConfirmationOnDelete
        {
            get
            {
                return Convert.ToBoolean(GetSetting(_confirmationOnDelete, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_confirmationOnDelete, value);
            }
        }

        public bool ConfirmationOnDeleteAll
        {
            get
            {
                return Convert.ToBoolean(GetSetting(_confirmationOnDeleteAll, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_confirmationOnDeleteAll, value);
            }
        }

        public bool RasRedialOnConnectionLost
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_redialOnConnectionLost, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_redialOnConnectionLost, value);
            }
        }
        public bool RasRedialOnDownloadCompleted
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_redialOnDownloadCompleted, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_redialOnDownloadCompleted, value);
            }
        }
        public bool ReloadErrors
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_reloadErrors, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_reloadErrors, value);
            }
        }

        public bool DeleteEntries
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_deleteEntries, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_deleteEntries, value);
            }
        }

        public bool CheckForUpdate
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_checkForUpdate, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_checkForUpdate, value);
            }
        }

        public bool DisplayTrayIcon
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_displayTrayIcon, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_displayTrayIcon, value);
            }
        }

        public bool DisplaySplashScreenOnStartup
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_displaySplashScreenOnStartup, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_displaySplashScreenOnStartup, value);
            }
        }

        public SaveFolderType FolderToSaveType
        {
            get
            {
                // Stored as an integer and cast back; the cast does not check that the number
                // names a defined SaveFolderType member. Defaults to MyDocuments.
                return (SaveFolderType)Convert.ToInt32(GetSetting(_folderToSaveType, false, (int)SaveFolderType.MyDocuments), CultureInfo.InvariantCulture);
            }
            set
            {
                // Written as its integer value, matching how the getter reads it.
                SetSetting(_folderToSaveType, (int)value);
            }
        }

        public string SaveToFolder
        {
            get
            {
                // Falls back to C:\Downloads when nothing is stored.
                return Convert.ToString(GetSetting(_saveToFolder, false, @"C:\Downloads"), CultureInfo.InvariantCulture);

            }
            set
            {
                SetSetting(_saveToFolder, value);
            }
        }

        public string LastSelectedFolder
        {
            get
            {
                // Falls back to an empty default when no folder has been remembered.
                return Convert.ToString(GetSetting(_lastSelectedFolder, false, ""), CultureInfo.InvariantCulture);

            }
            set
            {
                SetSetting(_lastSelectedFolder, value);
            }
        }

        public bool UseUserLog
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_useUserLog, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_useUserLog, value);
            }
        }

        public bool UseRaptorEventsLog
        {
            get
            {
                // Defaults to true.
                return Convert.ToBoolean(GetSetting(_useRaptorEventsLog, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_useRaptorEventsLog, value);
            }
        }
        public string UserLogFile
        {
            get
            {
                // Defaults to the bare name "Links.log", with no directory part.
                return Convert.ToString(GetSetting(_userLogFile, false, "Links.log"), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_userLogFile, value);
            }
        }

        public string RaptorEventsLogFile
        {
            get
            {
                // Defaults to the bare name "Raptor.log".
                return Convert.ToString(GetSetting(_raptorEventsLogFile, false, "Raptor.log"), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_raptorEventsLogFile, value);
            }
        }

        public int UserLogAge
        {
            get
            {
                // Defaults to 10 when unset.
                return Convert.ToInt32(GetSetting(_userLogAge, false, 10), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_userLogAge, value);
            }
        }
        public int RaptorEventsLogAge
        {
            get
            {
                // Defaults to 30 when unset.
                return Convert.ToInt32(GetSetting(_raptorEventsLogAge, false, 30), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_raptorEventsLogAge, value);
            }
        }
        public int UpdateSlot
        {
            get
            {
                // Defaults to 0.
                return Convert.ToInt32(GetSetting(_updateSlot, false, 0), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_updateSlot, value);
            }
        }
        public ActionOnCompleteAll ActionOnCompleteAll
        {
            get
            {
                // Stored as an integer and cast back without range checking. Defaults to NoAction.
                return (ActionOnCompleteAll)Convert.ToInt32(GetSetting(_actionOnCompleteAll, false, (int)ActionOnCompleteAll.NoAction), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_actionOnCompleteAll, (int)value);
            }
        }

        public bool FloatingBoxOnError
        {
            get
            {
                // Defaults to true, as do the other two floating box options.
                return Convert.ToBoolean(GetSetting(_floatingBoxOnError, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_floatingBoxOnError, value);
            }
        }
        public bool FloatingBoxOnCompleted
        {
            get
            {
                return Convert.ToBoolean(GetSetting(_floatingBoxOnCompleted, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_floatingBoxOnCompleted, value);
            }
        }

        public bool FloatingBoxOnCompletedAll
        {
            get
            {
                return Convert.ToBoolean(GetSetting(_floatingBoxOnCompletedAll, false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_floatingBoxOnCompletedAll, value);
            }
        }

        public int LastLocationX
        {
            get
            {
                // Window geometry values default to 0 until a position or size has been saved.
                return Convert.ToInt32(GetSetting(_lastLocationX, false, 0), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_lastLocationX, value);
            }
        }

        public int LastLocationY
        {
            get
            {
                return Convert.ToInt32(GetSetting(_lastLocationY, false, 0), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_lastLocationY, value);
            }
        }

        public int LastSizeX
        {
            get
            {
                // Defaults to 0 like the location values; callers read a size of 0 as nothing
                // saved yet.
                return Convert.ToInt32(GetSetting(_lastSizeX, false, 0), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_lastSizeX, value);
            }
        }

        public int LastSizeY
        {
            get
            {
                return Convert.ToInt32(GetSetting(_lastSizeY, false, 0), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_lastSizeY, value);
            }
        }
    }
}
