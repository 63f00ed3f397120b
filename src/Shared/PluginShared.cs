/*
 * Provides helpers shared by plugin code. They cut a value out of text between two markers, build
 * browser-like request headers, load the downloader plugin that matches a link, and run the power
 * action chosen for when all downloads finish.
 */
using System;
using System.Diagnostics;
using System.Net;
using Raptor.Core;
using Raptor.Settings;
using System.Windows.Forms;

namespace Raptor.Shared
{
    public static class PluginShared
    {
        public static string FilterString(string data, string leftValue, string rightValue)
        {
            try
            {
                // Аргументы не должны быть равными null.
                if (data == null)
                {
                    throw new Exception("data_null");
                }

                if (leftValue == null)
                {
                    throw new Exception("leftValue_null");
                }

                if (rightValue == null)
                {
                    throw new Exception("rightValue_null");
                }

                // Ordinal search finds the first occurrence; an empty leftValue matches at 0.
                int pos1 = data.IndexOf(leftValue, StringComparison.Ordinal);
                if (pos1 == -1)
                {
                    throw new Exception("leftValue_NotFound");
                }

                // The search for the right marker starts after the left one, so both markers may
                // be the same text; e.g. data "a[x]b" with "[" and "]" gives pos1 1 and pos2 3,
                // and Substring(2, 1) returns "x".
                int pos2 = data.IndexOf(rightValue, pos1 + leftValue.Length, StringComparison.Ordinal);
                if (pos2 == -1)
                {
                    throw new Exception("rightValue_NotFound");
                }

                int length = leftValue.Length;
                return data.Substring(pos1 + length, pos2 - pos1 - length);
            }
            catch (Exception e)
            {
                // Every failure, including the argument checks above, is rethrown as a plain
                // Exception with the same message and the original as the inner exception.
                throw new Exception(e.Message, e);
            }
        }

        static internal WebHeaderCollection GetEmulation()
        {
            // A new collection is built on each call, so callers may change it freely.
            var headers = new WebHeaderCollection();

            // заголовки для имитации IE
            headers.Add(HttpRequestHeader.Accept, "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, */*");
            headers.Add(HttpRequestHeader.AcceptLanguage, "ru");
            headers.Add(HttpRequestHeader.UserAgent, "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1)");

            return headers;
        }

        static internal IDLPlugin GetPlugin(Uri link)
        {
            // GetFileNameByLink throws FileNotFoundException when no plugin keyword occurs in the
            // link; the loaded plugin is then initialized with the connection proxy and the
            // emulation headers.
            IDLPlugin plugin = RaptorCore.DLPluginManager.Load(RaptorCore.DLPluginManager.GetFileNameByLink(link.AbsoluteUri));
            plugin.InitializePlugin(RaptorSettings.Connection.Proxy, PluginShared.GetEmulation());
            return plugin;
        }

        static internal void AllDownCompleted()
        {
            // Values other than these three cases do nothing.
            switch (RaptorSettings.Main.ActionOnCompleteAll)
            {
                case ActionOnCompleteAll.ShutDown:
                    // -s shuts down, -f forces running applications to close and -t 0 removes the
                    // delay; the window is hidden and the output is redirected.
                    ProcessStartInfo psi = new ProcessStartInfo("shutdown", "-s -f -t 0");
                    psi.CreateNoWindow = true;
                    psi.RedirectStandardOutput = true;
                    psi.UseShellExecute = false;
                    Process.Start(psi);
                    break;
                case ActionOnCompleteAll.Hibernate:
                    // force true suspends without asking applications first, and the last argument
                    // disables wake events.
                    Application.SetSuspendState(PowerState.Hibernate, true, true);
                    break;
                case ActionOnCompleteAll.StandBy:
                    Application.SetSuspendState(PowerState.Suspend, true, true);
                    break;
            }
        }
    }
}
