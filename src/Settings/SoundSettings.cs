/*
 * Holds the user's sound preferences in the "Sound" group of the settings store. Each flag says
 * whether an event sound plays, and each path names the file to play for it. Every getter reads
 * through the SettingsBase defaults overloads and converts the stored object with the invariant
 * culture. Every setter writes back to the same group. No state is kept here beyond what
 * SettingsBase holds.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Raptor.Settings
{
    #region Sound Settings
    /// <summary>
    /// Construction goes through SettingsBase, which throws SecurityException unless
    /// SecurityCheck.Unlocked is set, and binds every unqualified GetSetting and SetSetting call
    /// below to the Sound group.
    /// </summary>
    public class SoundSettings : SettingsBase
    {
        #region Constructor
        /// <summary>
        /// Inits with default resource variable
        /// </summary>
        public SoundSettings(ISettingsSource source) : base(source, "Sound")
        { }
        #endregion
        #region Public Properties
        public bool UseSounds
        {
            get
            {
                // Reading an absent key has a side effect: GetSetting stores the default true as a
                // modified setting, so it is written out on the next save even if nobody set it.
                return Convert.ToBoolean(GetSetting("UseSounds", false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                // The value is only marked modified in memory and reaches the settings source when
                // Close calls SaveItems.
                SetSetting("UseSounds", value);
            }
        }
        public bool UseRaptorStartupSound
        {
            get
            {
                // Startup and exit sounds default to off, while add, error, completed and
                // all-completed sounds default to on.
                return Convert.ToBoolean(GetSetting("UseRaptorStartupSound", false, false), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("UseRaptorStartupSound", value);
            }
        }
        public string RaptorStartupSoundFile
        {
            get
            {
                // Convert.ToString turns a stored object into text with the invariant culture, and
                // the default is a path without a drive or root.
                return Convert.ToString(GetSetting("RaptorStartupSoundFile", false, @"Sounds\Start.mp3"), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("RaptorStartupSoundFile", value);
            }
        }
        public bool UseRaptorExitSound
        {
            get
            {
                return Convert.ToBoolean(GetSetting("UseRaptorExitSound", false, false), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("UseRaptorExitSound", value);
            }
        }
        public string RaptorExitSoundFile
        {
            get
            {
                return Convert.ToString(GetSetting("RaptorExitSoundFile", false, @"Sounds\Exit.mp3"), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("RaptorExitSoundFile", value);
            }
        }
        public bool UseRaptorAddSound
        {
            get
            {
                // A stored non-boolean string such as "yes" makes Convert.ToBoolean throw
                // FormatException here, because no fallback to the default is attempted.
                return Convert.ToBoolean(GetSetting("UseRaptorAddSound", false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("UseRaptorAddSound", value);
            }
        }
        public string RaptorAddSoundFile
        {
            get
            {
                return Convert.ToString(GetSetting("RaptorAddSoundFile", false, @"Sounds\Add.mp3"), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("RaptorAddSoundFile", value);
            }
        }
        public bool UseRaptorErrorSound
        {
            get
            {
                return Convert.ToBoolean(GetSetting("UseRaptorErrorSound", false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("UseRaptorErrorSound", value);
            }
        }
        public string RaptorErrorSoundFile
        {
            get
            {
                return Convert.ToString(GetSetting("RaptorErrorSoundFile", false, @"Sounds\Error.mp3"), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("RaptorErrorSoundFile", value);
            }
        }
        public bool UseRaptorCompletedSound
        {
            get
            {
                return Convert.ToBoolean(GetSetting("UseRaptorCompletedSound", false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("UseRaptorCompletedSound", value);
            }
        }
        public string RaptorCompletedSoundFile
        {
            get
            {
                return Convert.ToString(GetSetting("RaptorCompletedSoundFile", false, @"Sounds\Completed.mp3"), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("RaptorCompletedSoundFile", value);
            }
        }
        public bool UseRaptorCompletedAllSound
        {
            get
            {
                // The stored key is "UseRaptorCompletedSoundAll", not the property name, so
                // renaming either string makes previously saved values unreachable.
                return Convert.ToBoolean(GetSetting("UseRaptorCompletedSoundAll", false, true), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("UseRaptorCompletedSoundAll", value);
            }
        }
        public string RaptorCompletedSoundAllFile
        {
            get
            {
                // As with the flag above, the key "RaptorCompletedSoundFileAll" differs from the
                // property name and must stay matched with the setter below.
                return Convert.ToString(GetSetting("RaptorCompletedSoundFileAll", false, @"Sounds\AllCompleted.mp3"), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting("RaptorCompletedSoundFileAll", value);
            }
        }
        #endregion
    }
    #endregion
}
