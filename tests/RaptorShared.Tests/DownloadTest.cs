/*
 * Base for tests that run whole downloads. The constructor clears the download folder and connects
 * DownCore's events to the main Table the way a front end would. It also records status-bar texts,
 * row updates and an error count, and only then initializes the core and loads the list. Helpers
 * build DownloadInfo for server paths, make repeatable content, read row states and poll until the
 * engine is idle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Raptor.Core;
using Raptor.Shared;
using Xunit;

namespace Raptor.Tests
{
    /// <summary> Joins the list and the engine as the example does, against a TestServer. </summary>
    public abstract class DownloadTest : RaptorTest
    {
        protected static readonly string Downloads = Path.Combine(BinFolder, "Downloads");
        protected readonly TestServer Server = new TestServer();
        protected readonly List<string> Messages = new List<string>();
        protected readonly List<TableItem> RowTexts = new List<TableItem>();
        protected TableItem[] Rows;
        protected int Errors;

        protected DownloadTest()
        {
            // A file left from an earlier test could otherwise pass a content check.
            if (Directory.Exists(Downloads))
                Directory.Delete(Downloads, true);
            RaptorCore.LanguageManager.SelectItem(RaptorCore.LanguageManager.Name);
            DownCore core = RaptorCore.DownCore;
            Table table = RaptorCore.MainTable;
            // Every handler is attached before Initialize so that no event from the engine's start
            // is missed.
            core.DownloadCompleted += table.OnDownloadCompleted;
            core.DownloadError += table.OnDownloadError;
            core.DownloadProgressChanged += table.OnDownloadProgressChanged;
            // Errors are raised on engine threads, so the count uses Interlocked rather than ++.
            core.DownloadError += (sender, e) => Interlocked.Increment(ref Errors);
            core.StatusBarMessage += (sender, e) => { lock (Messages) Messages.Add(e.Text); };
            // Each update replaces Rows as a whole, and a null argument stands for an empty table.
            table.UpdateTable += (sender, e) => Rows = e == null ? new TableItem[0] : e.GetItems();
            table.UpdateTableRowText += (sender, e) => { lock (RowTexts) RowTexts.Add(e.Row); };
            core.Initialize();
            table.LoadItems();
        }

        public override void Dispose()
        {
            // Held answers end first: Mono can't abort a thread blocked in a socket read.
            Server.Release.Set();
            base.Dispose();
            Server.Dispose();
        }

        /// <summary>
        /// Every link points at the test server, goes to Downloads, and keeps the last part of its
        /// path as the file name.
        /// </summary>
        protected DownloadInfo[] Links(params string[] paths)
        {
            DownloadInfo[] infos = new DownloadInfo[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                infos[i] = new DownloadInfo();
                infos[i].Link = Server.Link(paths[i]);
                infos[i].Folder = Downloads;
                infos[i].FileName = Path.GetFileName(paths[i]);
            }
            return infos;
        }

        /// <summary>
        /// A seeded Random makes the same bytes for the same seed, so different seeds give distinct
        /// files that the server and the assertions can compare.
        /// </summary>
        protected static byte[] Content(int length, int seed)
        {
            byte[] content = new byte[length];
            new Random(seed).NextBytes(content);
            return content;
        }

        protected static TableRowState[] Statuses()
        {
            TableRowsCollection items = RaptorCore.MainTable.Items;
            TableRowState[] states = new TableRowState[items.Count];
            for (int i = 0; i < states.Length; i++)
                states[i] = items[i].Status;
            return states;
        }

        /// <summary>
        /// Polls every 50 ms and fails with "timed out" after 30 seconds.
        /// </summary>
        protected static void WaitUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        protected static void WaitIdle()
        {
            // Stopped, Error and Completed all count as idle, so an empty table is idle at once.
            WaitUntil(() => Array.TrueForAll(Statuses(), state => state != TableRowState.Downloading && state != TableRowState.Waiting));
        }

        protected int AllCompletedMessages()
        {
            // Counts the English text, which relies on the language selected in the constructor.
            lock (Messages)
                return Messages.FindAll(text => text == "All downloads completed.").Count;
        }
    }
}
