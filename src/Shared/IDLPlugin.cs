/*
 * Plugin contract that resolves a link to a direct link, file name and size. The host sets the
 * proxy and headers through InitializePlugin, and the plugin reports back through the SendMessage
 * and CountDown events.
 */
using System;
using Raptor.Shared;
using Raptor.Core;
using System.Net;

namespace Raptor.Shared
{
    public interface IDLPlugin : IComponentInfo
    {
        event EventHandler<PluginMessageEventArgs> SendMessage;
        event EventHandler<PluginAskWaitEventArgs> CountDown;

        String Keyword
        {
            get;
        }

        WebHeaderCollection WebHeaders
        {
            get;
        }

        void ShowDialog();

        String GetFileName(Uri link);

        /// <summary>
        /// The size comes back as a string, not a number.
        /// </summary>
        String GetFileSize(Uri link);

        Uri GetDirectLink(Uri link);

        void InitializePlugin(WebProxy proxy, WebHeaderCollection headers);

    } //IDLPlugin
}
