/*
 * Tests the engine through the main table against a TestServer: queueing, starting, stopping,
 * deleting, moving and saving rows, progress texts, plug-in choice, proxy use, exit, the internal
 * downloader, and the example program. Paths under /files/ are served at once. The tests can stop
 * /slow/ paths while they are still downloading, and a missing path ends in an error.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Raptor.Core;
using Raptor.Examples;
using Raptor.Settings;
using Raptor.Shared;
using Xunit;

namespace Raptor.Tests
{
    public class DownloadTests : DownloadTest
    {
        [Fact]
        public void LinksAddedNowAreDownloadedOneAfterTheOther()
        {
            Server.Files["/files/a.bin"] = Content(30000, 1);
            Server.Files["/files/b.bin"] = Content(20000, 2);

            // The first add is accepted and only one row downloads at a time; column 1 holds the
            // status text. Adding a link that is already listed returns false.
            Assert.True(RaptorCore.MainTable.AddDownloads(Links("/files/a.bin", "/files/b.bin"), true, false));
            Assert.Equal(new[] { "Downloading", "Waiting" }, Array.ConvertAll(Rows, row => row.GetRow()[1]));
            Assert.False(RaptorCore.MainTable.AddDownloads(Links("/files/a.bin"), true, false));
            WaitIdle();

            Assert.Equal(new[] { TableRowState.Completed, TableRowState.Completed }, Statuses());
            Assert.Equal(Server.Files["/files/a.bin"], File.ReadAllBytes(Path.Combine(Downloads, "a.bin")));
            Assert.Equal(Server.Files["/files/b.bin"], File.ReadAllBytes(Path.Combine(Downloads, "b.bin")));
            // Only two requests arrive, with a.bin first, so the refused duplicate added no
            // download.
            Assert.Contains("/files/a.bin", Server.Requests[0]);
            Assert.Equal(2, Server.Requests.Count);
            // The completion message can arrive after the rows are idle, so it is polled for.
            WaitUntil(() => AllCompletedMessages() == 1);
            Assert.Contains("Downloading...", Messages);
        }

        [Fact]
        public void LinksAddedForLaterWaitForStart()
        {
            Server.Files["/files/a.bin"] = Content(1000, 1);
            Server.Files["/files/b.bin"] = Content(1000, 2);
            Server.Files["/files/c.bin"] = Content(1000, 3);
            // With false for starting, the rows wait as Stopped and no request is made.
            RaptorCore.MainTable.AddDownloads(Links("/files/a.bin", "/files/b.bin", "/files/c.bin"), false, false);
            Assert.Equal(new[] { TableRowState.Stopped, TableRowState.Stopped, TableRowState.Stopped }, Statuses());
            Assert.Empty(Server.Requests);

            RaptorCore.MainTable.Start(new[] { 1 });
            WaitIdle();
            Assert.Equal(new[] { TableRowState.Stopped, TableRowState.Completed, TableRowState.Stopped }, Statuses());

            // Starts every row still Stopped; the row already Completed is left alone.
            RaptorCore.MainTable.StartStopped();
            WaitIdle();
            Assert.Equal(new[] { TableRowState.Completed, TableRowState.Completed, TableRowState.Completed }, Statuses());
            Assert.Equal(3, Server.Requests.Count);
        }

        [Fact]
        public void NotFoundEndsInErrorAndErrorsAreRestarted()
        {
            RaptorCore.MainTable.AddDownloads(Links("/missing.bin"), true, false);
            // The row stands in Error for a moment before it is restarted: wait for its second error.
            WaitUntil(() => Errors == 2);
            WaitIdle();

            // ReloadErrors restarts the errors once when all downloads end.
            Assert.Equal(new[] { TableRowState.Error }, Statuses());
            // The first try and the one reload give two requests.
            Assert.Equal(2, Server.RequestsFor("/missing.bin").Count);
            Assert.Equal(2, Errors);
            // A failed download may leave no file or an empty one, but never content.
            Assert.False(File.Exists(Path.Combine(Downloads, "missing.bin")) && new FileInfo(Path.Combine(Downloads, "missing.bin")).Length > 0);

            // Starting errors by hand works even after the automatic reload has been used.
            RaptorCore.MainTable.StartErrors();
            WaitIdle();
            Assert.Equal(3, Server.RequestsFor("/missing.bin").Count);
            Assert.Equal(new[] { TableRowState.Error }, Statuses());
        }

        [Fact]
        public void StopAndStopAllStopTheRowsAndStartTheNext()
        {
            Server.Files["/slow/a.bin"] = Content(1000, 1);
            Server.Files["/slow/b.bin"] = Content(1000, 2);
            Server.Files["/slow/c.bin"] = Content(1000, 3);
            RaptorCore.MainTable.AddDownloads(Links("/slow/a.bin", "/slow/b.bin", "/slow/c.bin"), true, false);
            // Waits until a.bin is really downloading before rows are stopped.
            WaitUntil(() => Server.RequestsFor("/slow/a.bin").Count == 1);

            RaptorCore.MainTable.Stop(new[] { 1 });
            // Stopping a waiting row leaves the running row alone and keeps c waiting.
            Assert.Equal(new[] { TableRowState.Downloading, TableRowState.Stopped, TableRowState.Waiting }, Statuses());

            RaptorCore.MainTable.Stop(new[] { 0 });
            // Stopping the running row starts the next Waiting row, c, and skips b, which is
            // Stopped.
            Assert.Equal(new[] { TableRowState.Stopped, TableRowState.Stopped, TableRowState.Downloading }, Statuses());
            WaitUntil(() => Server.RequestsFor("/slow/c.bin").Count == 1);

            RaptorCore.MainTable.StopAll();
            Assert.Equal(new[] { TableRowState.Stopped, TableRowState.Stopped, TableRowState.Stopped }, Statuses());
            // StopAll leads to a single "all completed" message, and b was never requested.
            Assert.Equal(1, AllCompletedMessages());
            Assert.Empty(Server.RequestsFor("/slow/b.bin"));
        }

        [Fact]
        public void DeletesRemoveTheRowsTheyName()
        {
            Server.Files["/files/a.bin"] = Content(1000, 1);
            Server.Files["/slow/c.bin"] = Content(1000, 3);
            RaptorCore.MainTable.AddDownloads(Links("/files/a.bin", "/missing.bin"), true, false);
            WaitIdle();
            // d.bin and e.bin are not on the server, but they stay Waiting behind the slow c.
            RaptorCore.MainTable.AddDownloads(Links("/slow/c.bin", "/files/d.bin", "/files/e.bin"), true, false);
            WaitUntil(() => Server.RequestsFor("/slow/c.bin").Count == 1);

            // DeleteErrors drops only the missing.bin row, and DeleteCompleted then drops a.bin.
            RaptorCore.MainTable.DeleteErrors();
            Assert.Equal(new[] { TableRowState.Completed, TableRowState.Downloading, TableRowState.Waiting, TableRowState.Waiting }, Statuses());
            RaptorCore.MainTable.DeleteCompleted();
            Assert.Equal(new[] { TableRowState.Downloading, TableRowState.Waiting, TableRowState.Waiting }, Statuses());

            // Removing indexes 0 and 2 from c, d, e deletes the running c, and d then starts.
            RaptorCore.MainTable.Delete(new[] { 0, 2 });
            Assert.Equal(new[] { TableRowState.Downloading }, Statuses());
            Assert.Equal(Server.Link("/files/d.bin"), RaptorCore.MainTable.Items[0].Link);

            RaptorCore.MainTable.DeleteAll();
            Assert.Empty(Statuses());
            Assert.Empty(Rows);
        }

        [Fact]
        public void MovedRowsTakeTheirNewPlaceAndStaySelected()
        {
            RaptorCore.MainTable.AddDownloads(Links("/a", "/b", "/c", "/d"), false, false);

            // From a, b, c, d, moving rows 1 and 2 up gives b, c, a, d, and the moved rows stay
            // selected. The first row takes the Stopped row colors and font.
            RaptorCore.MainTable.MoveUp(new[] { 1, 2 });
            AssertOrder("/b", "/c", "/a", "/d");
            AssertSelected("/b", "/c");
            Assert.Equal(RaptorSettings.Table.GetRowBackColor("Stopped"), Rows[0].BackColor);
            Assert.Equal(RaptorSettings.Table.GetRowForeColor("Stopped"), Rows[0].ForeColor);
            Assert.Equal(RaptorSettings.Table.GetRowFont("Stopped"), Rows[0].TextFont);

            // From b, c, a, d, moving row 1 (c) down gives b, a, c, d.
            RaptorCore.MainTable.MoveDown(new[] { 1 });
            AssertOrder("/b", "/a", "/c", "/d");
            AssertSelected("/c");

            // Dropping row 0 (b) at index 2 gives a, c, b, d.
            RaptorCore.MainTable.DoDragDrop(new[] { 0 }, 2);
            AssertOrder("/a", "/c", "/b", "/d");
            AssertSelected("/b");

            // A second Table loading the saved file must show the same text in every row.
            RaptorCore.MainTable.SaveItems();
            Table loaded = new Table();
            loaded.LoadItems();
            Assert.Equal(4, loaded.Items.Count);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(RaptorCore.MainTable.Items[i].GetRow(), loaded.Items[i].GetRow());
            }

            // A broken list makes LoadItems throw, and SaveItems then writes a valid list again.
            File.WriteAllText(RaptorSettings.Table.ListFileName, "<broken");
            Assert.Throws<InvalidOperationException>(() => loaded.LoadItems());
            RaptorCore.MainTable.SaveItems();
        }

        private void AssertOrder(params string[] paths)
        {
            // Column 8 of a row's texts holds the link.
            Assert.Equal(Array.ConvertAll(paths, Server.Link), Array.ConvertAll(Rows, row => row.GetRow()[8]));
        }

        private void AssertSelected(params string[] paths)
        {
            Assert.Equal(Array.ConvertAll(paths, Server.Link), Array.ConvertAll(Array.FindAll(Rows, row => row.IsSelected), row => row.GetRow()[8]));
        }

        [Fact]
        public void ProgressFillsTheRowTexts()
        {
            // 400000 bytes gives progress updates; the last row text is checked after the end, so
            // it shows 100 %.
            byte[] content = Content(400000, 4);
            Server.Files["/files/big.bin"] = content;
            RaptorCore.MainTable.AddDownloads(Links("/files/big.bin"), true, false);
            WaitIdle();

            WaitUntil(() => RowTexts.Count > 0);
            string[] last;
            lock (RowTexts)
                last = RowTexts[RowTexts.Count - 1].GetRow();
            Assert.Equal(TableRow.ConvertSize(content.Length), last[(int)TableColumns.FileSize]);
            Assert.Equal(TableRow.ConvertSize(content.Length), last[(int)TableColumns.Received]);
            Assert.Equal("100.00  %", last[(int)TableColumns.Percentage]);
            Assert.EndsWith("/s", last[(int)TableColumns.Speed]);
            Assert.Equal(TableRow.ConvertTime(RaptorCore.MainTable.Items[0].Elapsed), last[(int)TableColumns.Elapsed]);
            Assert.True(RaptorCore.MainTable.Items[0].Speed > 0);
        }

        [Fact]
        public void DLPluginManagerPicksThePluginByKeyword()
        {
            DLPluginManager plugins = RaptorCore.DLPluginManager;

            Assert.Contains("http://", plugins.Keywords.Cast<string>());
            Assert.EndsWith("DirectLink.dlp", plugins.GetFileNameByLink("http://host/file.zip"));
            plugins.SelectDLPlugin("http://host/file.zip");
            Assert.Equal("DirectLink", plugins.CurrentItem.Name);
            Assert.Equal("file.zip", plugins.CurrentItem.GetFileName(new Uri("http://host/dir/file.zip")));

            // No keyword matches ftp, so the lookup throws FileNotFoundException
            // "DLPluginNotFound", or returns null when asked not to throw.
            Assert.Equal("DLPluginNotFound", Assert.Throws<FileNotFoundException>(() => plugins.GetFileNameByLink("ftp://host/file.zip")).Message);
            Assert.Null(plugins.GetFileNameByLink("ftp://host/file.zip", false));
        }

        [Fact]
        public void DownloadGoesThroughTheProxyOfTheConnectionSettings()
        {
            Server.Files["/files/p.bin"] = Content(5000, 5);
            // The proxy is the test server itself, and the .invalid host can't be resolved, so the
            // download only succeeds through the proxy. The proxy receives the absolute URL in its
            // request line.
            RaptorSettings.Connection.UseProxy = true;
            RaptorSettings.Connection.ProxyHost = "127.0.0.1";
            RaptorSettings.Connection.ProxyPort = Server.Port;
            DownloadInfo info = Links("/files/p.bin")[0];
            info.Link = "http://raptor.invalid/files/p.bin";

            RaptorCore.MainTable.AddDownloads(new[] { info }, true, false);
            WaitIdle();

            Assert.Equal(new[] { TableRowState.Completed }, Statuses());
            Assert.StartsWith("GET http://raptor.invalid/files/p.bin ", Server.Requests[0]);
            Assert.Equal(Server.Files["/files/p.bin"], File.ReadAllBytes(Path.Combine(Downloads, "p.bin")));
        }

        [Fact]
        public void ExitStopsTheEnginesThreadAndSavesTheList()
        {
            Server.Files["/slow/a.bin"] = Content(1000, 1);
            // The private manager thread is taken through reflection, so the test can check that
            // it ends after Exit.
            Thread manager = (Thread)typeof(DownCore).GetField("_thrManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(RaptorCore.DownCore);
            RaptorCore.MainTable.AddDownloads(Links("/slow/a.bin"), true, false);
            WaitUntil(() => Server.RequestsFor("/slow/a.bin").Count == 1);
            // Deleted first, so finding the link in List.xml proves that Exit wrote the list.
            File.Delete("List.xml");

            RaptorCore.Exit();
            Assert.True(manager.Join(5000));
            Assert.Contains(Server.Link("/slow/a.bin"), File.ReadAllText("List.xml"));
        }

        [Fact]
        public void DownloaderStartsAgainAfterADownload()
        {
            Server.Files["/files/a.bin"] = Content(3000, 1);
            Directory.CreateDirectory(Downloads);
            // The internal AsyncDownloader is reached through reflection. One instance runs Start
            // twice, and the test joins its private thread each time, so the second file proves
            // the downloader can start again.
            Type type = typeof(DownCore).Assembly.GetType("Raptor.Core.AsyncDownloader");
            object downloader = Activator.CreateInstance(type);
            FieldInfo thread = type.GetField("thr", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (string name in new[] { "a.bin", "b.bin" })
            {
                type.GetMethod("Start").Invoke(downloader, new object[] { Server.Link("/files/a.bin"), Path.Combine(Downloads, name) });
                ((Thread)thread.GetValue(downloader)).Join();
                Assert.Equal(Server.Files["/files/a.bin"], File.ReadAllBytes(Path.Combine(Downloads, name)));
            }
        }

        [Fact]
        public void ExampleDownloadsTheLinksItIsGiven()
        {
            Server.Files["/files/x.bin"] = Content(3000, 6);
            Server.Files["/files/y.bin"] = Content(4000, 7);

            // Arguments are a key, the target folder and the links. A result of 0, both files and
            // the link in List.xml show the whole example ran.
            Assert.Equal(0, Program.Main(new[] { "key", Downloads, Server.Link("/files/x.bin"), Server.Link("/files/y.bin") }));
            Assert.Equal(Server.Files["/files/x.bin"], File.ReadAllBytes(Path.Combine(Downloads, "x.bin")));
            Assert.Equal(Server.Files["/files/y.bin"], File.ReadAllBytes(Path.Combine(Downloads, "y.bin")));
            Assert.Contains(Server.Link("/files/y.bin"), File.ReadAllText("List.xml"));
        }

        [Fact]
        public void ExampleEndsOnARefusedKey()
        {
            // The licence is changed and NewProcess follows before Main runs, so the refused key
            // makes Main return 1.
            SetLicence(false, false);
            NewProcess();

            Assert.Equal(1, Program.Main(new[] { "not a key", Downloads, Server.Link("/files/x.bin") }));
        }
    }
}
