/*
 * Acts as a download plug-in whose behaviour each test scripts through the page its link points
 * at. GetDirectLink downloads that page and splits it on commas. It counts calls per link in one
 * static dictionary, so the first call for a link takes the first answer, the second call takes
 * the second, and every later call takes the last. An answer either throws one of the engine's
 * exceptions, raises the plug-in's events, or names a server path that becomes the direct link.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Raptor.Shared;

namespace Raptor.Tests
{
    /// <summary> A type of the plug-in's file that is not a plug-in, ahead of it. </summary>
    public abstract class FaultAnswer
    {
    }

    /// <summary>
    /// The tests' own plug-in for links holding "/fault/": it reads the link's page, a comma-separated list of answers,
    /// one an ask (the last repeats): an exception to throw, "talk" to raise CountDown and SendMessage, or the path of the file.
    /// </summary>
    public class FaultPlugin : IDLPlugin
    {
        /// <summary>
        /// Shared by every instance and every thread, keyed by the link's absolute form. Nothing in
        /// this class removes an entry, so a link met again keeps counting from where it stopped.
        /// </summary>
        private static readonly Dictionary<string, int> Asks = new Dictionary<string, int>();

        public event EventHandler<PluginMessageEventArgs> SendMessage;
        public event EventHandler<PluginAskWaitEventArgs> CountDown;

        public string Name
        {
            get { return "Fault"; }
        }

        public string About
        {
            get { return "Answers as its link's page says"; }
        }

        public string Keyword
        {
            get { return "/fault/"; }
        }

        /// <summary>
        /// Builds a new collection on each read, holding a single cookie; DialerTests checks that
        /// this cookie reaches the request for the file itself.
        /// </summary>
        public WebHeaderCollection WebHeaders
        {
            get
            {
                WebHeaderCollection headers = new WebHeaderCollection();
                headers.Add(HttpRequestHeader.Cookie, "session=fault");
                return headers;
            }
        }

        public void ShowDialog()
        {
        }

        /// <summary>
        /// No name is given here; the tests set each download's FileName themselves.
        /// </summary>
        public string GetFileName(Uri link)
        {
            return null;
        }

        public string GetFileSize(Uri link)
        {
            return null;
        }

        public Uri GetDirectLink(Uri link)
        {
            // The page is read again on every call, so each call also shows up as one server
            // request for the page; the dialer tests count retries this way.
            string[] answers = new WebClient().DownloadString(link).Split(',');
            int ask;
            // Reading and incrementing stay under one lock so two threads asking for the same link
            // can't take the same answer; for an unseen link TryGetValue leaves ask at 0.
            lock (Asks)
            {
                Asks.TryGetValue(link.AbsoluteUri, out ask);
                Asks[link.AbsoluteUri] = ask + 1;
            }
            // Example: for the page "lost,/files/f.bin", call 0 picks "lost", call 1 picks
            // "/files/f.bin", and call 5 gives Min(5, 1) = 1, so it picks "/files/f.bin" again.
            string answer = answers[Math.Min(ask, answers.Length - 1)];
            switch (answer)
            {
                case "wait":
                    throw new NeedToWaitException("wait", 1);
                case "lost":
                    throw new ConnectionLostException("lost", new WebException("The operation has timed out."));
                case "lost404":
                    // Same exception type as "lost" but with the text of a 404; DialerTests
                    // expects this one to end in error at once, while the time-out ends in a
                    // redial.
                    throw new ConnectionLostException("lost", new WebException("The remote server returned an error: (404) Not Found."));
                case "ipfailed":
                    throw new IPFailedException("ip");
                case "critical":
                    throw new CriticalServerException("critical");
                case "unknown":
                    throw new UnknownException("unknown");
                // Raises one wait request and two messages, one flagged true and one false, then
                // returns no link; the test only looks at which texts reach the status bar.
                case "talk":
                    CountDown(this, new PluginAskWaitEventArgs(30));
                    SendMessage(this, new PluginMessageEventArgs("ConnectionLost", true));
                    SendMessage(this, new PluginMessageEventArgs("IPFailed", false));
                    return null;
            }
            // Any other answer is resolved against the link, so "/files/f.bin" keeps the host and
            // port of the fault link and replaces its path.
            return new Uri(link, answer);
        }

        public void InitializePlugin(WebProxy proxy, WebHeaderCollection headers)
        {
        }
    }
}
