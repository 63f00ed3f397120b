/*
 * Reads and writes the proxy options in the "Connection" section of a settings source, and
 * combines them into a ready-to-use WebProxy. Each getter converts the stored value with the
 * invariant culture and falls back to a default when nothing is stored. Proxy reads the other
 * properties on every access and builds a new object each time.
 */
using System;
using Microsoft.Win32;
using System.Net;
using System.Globalization;
using Raptor.Shared;

namespace Raptor.Settings
{
    public class ConnectionSettings : SettingsBase
    {
        /// <summary>
        /// These strings are the stored key names; changing one makes previously saved values
        /// unreadable under the new key.
        /// </summary>
        private const string _useProxy = "UseProxy";
        private const string _useAuthorization = "UseAuthorization";
        private const string _userName = "UserName";
        private const string _passWord = "PassWord";
        private const string _proxyHost = "ProxyHost";
        private const string _proxyPort = "ProxyPort";


        public ConnectionSettings(ISettingsSource source) :
            base(source, "Connection") { }

        public bool UseProxy
        {
            get
            {
                // Defaults to false, so no proxy is used until it is turned on.
                return Convert.ToBoolean(GetSetting(_useProxy, false, false), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_useProxy, value);
            }
        }
        public bool UseAuthorization
        {
            get
            {
                // Credentials are attached only when both this and UseProxy are true.
                return Convert.ToBoolean(GetSetting(_useAuthorization, false, false), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_useAuthorization, value);
            }
        }
        public string UserName
        {
            get
            {
                return Convert.ToString(GetSetting(_userName, false, null), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_userName, value);
            }
        }
        public string Password
        {
            get
            {
                // Read and written through the settings source as given, with no transformation in
                // this class.
                return Convert.ToString(GetSetting(_passWord, false, null), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_passWord, value);
            }
        }
        public string ProxyHost
        {
            get
            {
                return Convert.ToString(GetSetting(_proxyHost, false, null), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_proxyHost, value);
            }
        }
        public int ProxyPort
        {
            get
            {
                // Defaults to 3128 when no port has been saved.
                return Convert.ToInt32(GetSetting(_proxyPort, false, 3128), CultureInfo.InvariantCulture);
            }
            set
            {
                SetSetting(_proxyPort, value);
            }
        }

        /// <summary>
        /// Returns null when UseProxy is false. Otherwise it returns a new WebProxy for ProxyHost
        /// and ProxyPort, with NetworkCredential built from UserName and Password only when
        /// UseAuthorization is set. Example: UseProxy true, host "proxy", port unset gives a
        /// WebProxy to proxy:3128 without credentials.
        /// </summary>
        public WebProxy Proxy
        {
            get
            {
                WebProxy proxy = null;

                if (UseProxy)
                {
                    proxy = new WebProxy(ProxyHost, ProxyPort);
                    if (UseAuthorization)
                    {
                        proxy.Credentials = new NetworkCredential(
                            UserName,
                            Password);
                    }
                }
                return proxy;
            }
        }
    }
}
