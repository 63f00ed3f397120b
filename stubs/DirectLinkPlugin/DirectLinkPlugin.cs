// Stand-in for the file-host plug-ins Raptor loads from DLPlugin\*.dlp: it takes plain http links as they are.
using System;
using System.Net;
using Raptor.Shared;

namespace Raptor.DLPlugins
{
    public class DirectLinkPlugin : IDLPlugin
    {
        // A plain link never asks to wait and has nothing to say.
#pragma warning disable 67
        public event EventHandler<PluginMessageEventArgs> SendMessage;
        public event EventHandler<PluginAskWaitEventArgs> CountDown;
#pragma warning restore 67

        public string Name
        {
            get { return "DirectLink"; }
        }

        public string About
        {
            get { return "Plain http links"; }
        }

        public string Keyword
        {
            get { return "http://"; }
        }

        /// <summary> A plain link needs no headers of its own. </summary>
        public WebHeaderCollection WebHeaders
        {
            get { return null; }
        }

        public void ShowDialog()
        {
        }

        public string GetFileName(Uri link)
        {
            return link.Segments[link.Segments.Length - 1];
        }

        public string GetFileSize(Uri link)
        {
            return null;
        }

        public Uri GetDirectLink(Uri link)
        {
            return link;
        }

        public void InitializePlugin(WebProxy proxy, WebHeaderCollection headers)
        {
        }
    }
}
