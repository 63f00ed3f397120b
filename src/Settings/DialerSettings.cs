/*
 * Exposes the "Dialer" settings section as typed properties. Each one reads its value through
 * SettingsBase with a default and converts it using the invariant culture. Only UseDialer,
 * ConnectionName, UserName and Password can be written back; the other properties are read-only
 * here. DialArguments combines the three connection values into a single argument string.
 */
namespace Raptor.Settings
{
    using System;
    using System.Globalization;

    public class DialerSettings : SettingsBase
    {
        public DialerSettings(ISettingsSource source)
            : base(source, "Dialer")
        {
        }

        public bool UseDialer
        {
            // Defaults to false when nothing is stored.
            get { return Convert.ToBoolean(GetSetting("UseDialer", false, false), CultureInfo.InvariantCulture); }
            set { SetSetting("UseDialer", value); }
        }

        public bool ExtendedHangUp
        {
            get { return Convert.ToBoolean(GetSetting("ExtendedHangUp", true, false), CultureInfo.InvariantCulture); }
        }

        public string EHangUpCommand
        {
            get { return Convert.ToString(GetSetting("EHangUpCommand", true, null), CultureInfo.InvariantCulture); }
        }

        public string EHangUpArgs
        {
            get { return Convert.ToString(GetSetting("EHangUpArgs", true, null), CultureInfo.InvariantCulture); }
        }

        public bool ExtendedDial
        {
            get { return Convert.ToBoolean(GetSetting("ExtendedDial", true, false), CultureInfo.InvariantCulture); }
        }

        public string EDialCommand
        {
            get { return Convert.ToString(GetSetting("EDialCommand", true, null), CultureInfo.InvariantCulture); }
        }

        public string EDialArgs
        {
            get { return Convert.ToString(GetSetting("EDialArgs", true, null), CultureInfo.InvariantCulture); }
        }

        public int HDelay
        {
            // Both delays default to 0.
            get { return Convert.ToInt32(GetSetting("HDelay", true, 0), CultureInfo.InvariantCulture); }
        }

        public int DDelay
        {
            get { return Convert.ToInt32(GetSetting("DDelay", true, 0), CultureInfo.InvariantCulture); }
        }

        public int MaxHangUpTime
        {
            // Defaults to 60, while MaxDialTime below defaults to 240.
            get { return Convert.ToInt32(GetSetting("MaxHangUpTime", true, 60), CultureInfo.InvariantCulture); }
        }

        public int MaxDialTime
        {
            get { return Convert.ToInt32(GetSetting("MaxDialTime", true, 240), CultureInfo.InvariantCulture); }
        }

        public string ConnectionName
        {
            get { return Convert.ToString(GetSetting("ConnectionName", false, null), CultureInfo.InvariantCulture); }
            set { SetSetting("ConnectionName", value); }
        }

        public string UserName
        {
            get { return Convert.ToString(GetSetting("UserName", false, null), CultureInfo.InvariantCulture); }
            set { SetSetting("UserName", value); }
        }

        public string Password
        {
            get { return Convert.ToString(GetSetting("Password", false, null), CultureInfo.InvariantCulture); }
            set { SetSetting("Password", value); }
        }

        public string DialArguments
        {
            // Joins the values with single spaces and no quoting; null values become empty text,
            // so "Home", "user" and no password give "Home user " with a trailing space.
            get { return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", ConnectionName, UserName, Password); }
        }
    }
}
