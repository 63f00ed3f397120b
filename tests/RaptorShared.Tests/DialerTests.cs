/*
 * Tests the dialer by putting the stubs folder first on PATH, so the engine runs the rasdial found
 * there, and by reading RASDIAL_LOG back as one line of arguments per call. Counters fed by the
 * dialer's HangUpDone, DialDone and RedialDone events show which steps finished. The later tests
 * add fault links served to FaultPlugin and check how the engine answers each exception it throws:
 * with retries, with errors, or with a redial.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Raptor.Core;
using Raptor.Settings;
using Raptor.Shared;
using Xunit;

namespace Raptor.Tests
{
    /// <summary> The dialer through stubs/rasdial, and the engine's answers to a plug-in of the tests' own. </summary>
    public class DialerTests : DownloadTest
    {
        /// <summary>
        /// Climbs five folders up from the test binaries to reach the repository's stubs folder.
        /// </summary>
        private static readonly string Stubs = Path.GetFullPath(Path.Combine(BinFolder, "..", "..", "..", "..", "..", "stubs"));
        private static readonly string Log = Path.Combine(BinFolder, "rasdial.log");
        private int _hangUps, _dials, _redials;

        public DialerTests()
        {
            // xUnit builds a new instance for each test, so the check keeps PATH from growing by
            // one copy of the folder per test.
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(Stubs, StringComparison.Ordinal))
                Environment.SetEnvironmentVariable("PATH", Stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("RASDIAL_LOG", Log);
            // Removed so that Dialed sees only the calls made by the current test.
            File.Delete(Log);
            UseFolder("DLPlugin", "FaultPlugin");
            RaptorSettings.Dialer.ConnectionName = "Provider";
            RaptorSettings.Dialer.UserName = "user";
            RaptorSettings.Dialer.Password = "secret";
            // Each handler counts on the current instance's fields, so the counts start from zero
            // in every test.
            RaptorCore.Dialer.HangUpDone += (sender, e) => _hangUps++;
            RaptorCore.Dialer.DialDone += (sender, e) => _dials++;
            RaptorCore.Dialer.RedialDone += (sender, e) => _redials++;
        }

        /// <summary>
        /// An absent log means rasdial never ran, and the result is then an empty array.
        /// </summary>
        private static string[] Dialed()
        {
            return File.Exists(Log) ? File.ReadAllLines(Log) : new string[0];
        }

        /// <summary>
        /// Each argument becomes the page of /fault/i.bin. Faults("lost,/files/f.bin",
        /// "ipfailed,/files/g.bin") serves /fault/0.bin and /fault/1.bin, and the downloads are
        /// saved as 0.bin and 1.bin.
        /// </summary>
        private DownloadInfo[] Faults(params string[] answers)
        {
            string[] paths = new string[answers.Length];
            for (int i = 0; i < answers.Length; i++)
            {
                paths[i] = "/fault/" + i + ".bin";
                Server.Files[paths[i]] = Encoding.ASCII.GetBytes(answers[i]);
            }
            return Links(paths);
        }

        [Fact]
        public void RasdialHangsUpDialsAndRedials()
        {
            Assert.Equal(0, RaptorCore.Dialer.HangUp());
            Assert.Equal(0, RaptorCore.Dialer.Dial());
            Assert.Equal(0, RaptorCore.Dialer.Redial());

            // Three calls write four log lines and raise two HangUpDone, two DialDone and one
            // RedialDone, so Redial both hangs up and dials.
            Assert.Equal(new[] { "/disconnect", "Provider user secret", "/disconnect", "Provider user secret" }, Dialed());
            Assert.Equal(2, _hangUps);
            Assert.Equal(2, _dials);
            Assert.Equal(1, _redials);
        }

        [Fact]
        public void ExtendedSettingsRunTheirOwnCommands()
        {
            // With the extended commands, the exit codes of sh come back as the results: 3 for
            // hang-up, 4 for dial, and Redial returns the dial's 4. The empty log shows rasdial
            // was never started.
            foreach (string[] setting in new[] {
                new[] { "ExtendedHangUp", "True" }, new[] { "EHangUpCommand", "sh" }, new[] { "EHangUpArgs", "-c \"exit 3\"" },
                new[] { "ExtendedDial", "True" }, new[] { "EDialCommand", "sh" }, new[] { "EDialArgs", "-c \"exit 4\"" } })
            {
                RaptorSettings.Source.SetSetting(new Setting("Dialer", setting[0], true, setting[1]));
            }
            // These settings go through Settings.Source, unlike the next test, which writes
            // through RaptorSettings.Dialer and needs no NewProcess.
            NewProcess();

            Assert.Equal(3, RaptorCore.Dialer.HangUp());
            Assert.Equal(4, RaptorCore.Dialer.Dial());
            Assert.Equal(4, RaptorCore.Dialer.Redial());
            Assert.Empty(Dialed());
        }

        [Fact]
        public void SlowHangUpAndDialTimeOutAndTheNextDialWaitsForItsOwn()
        {
            foreach (string[] setting in new[] {
                new[] { "ExtendedHangUp", "True" }, new[] { "EHangUpCommand", "sleep" }, new[] { "EHangUpArgs", "2" }, new[] { "MaxHangUpTime", "1" },
                new[] { "ExtendedDial", "True" }, new[] { "EDialCommand", "sleep" }, new[] { "EDialArgs", "2" }, new[] { "MaxDialTime", "1" } })
            {
                RaptorSettings.Dialer.SetSetting("Dialer", setting[0], setting[1]);
            }

            // sleep 2 runs longer than the one-second limits, so both calls give -1 and raise no
            // Done event.
            Assert.Equal(-1, RaptorCore.Dialer.HangUp());
            Assert.Equal(-1, RaptorCore.Dialer.Dial());
            Assert.Equal(0, _hangUps + _dials);

            // The slow dial has ended since: the next dial still waits for its own process.
            Thread.Sleep(2500);
            RaptorSettings.Dialer.SetSetting("Dialer", "EDialCommand", "sh");
            RaptorSettings.Dialer.SetSetting("Dialer", "EDialArgs", "-c \"sleep 0.5; exit 4\"");
            // The dial ends within its one-second limit and returns 4 from its own process; it
            // does not return the result of the earlier sleep.
            Assert.Equal(4, RaptorCore.Dialer.Dial());
            Assert.Equal(1, _dials);
        }

        [Fact]
        public void AskingToWaitIsRetriedFiveTimesThenEndsInError()
        {
            // Turned off so the errored row is not restarted; otherwise the request count would go
            // past five.
            RaptorSettings.Main.ReloadErrors = false;
            RaptorCore.MainTable.AddDownloads(Faults("wait"), true, false);
            WaitIdle();

            Assert.Equal(new[] { TableRowState.Error }, Statuses());
            // Each ask downloads the page once, so five requests means five tries before the
            // error.
            Assert.Equal(5, Server.RequestsFor("/fault/0.bin").Count);
            Assert.Equal(1, Errors);
        }

        [Fact]
        public void CriticalUnknownAndNotFoundEndInErrorAtOnce()
        {
            RaptorSettings.Main.ReloadErrors = false;
            RaptorCore.MainTable.AddDownloads(Faults("critical", "unknown", "lost404"), true, false);
            WaitIdle();

            Assert.Equal(new[] { TableRowState.Error, TableRowState.Error, TableRowState.Error }, Statuses());
            for (int i = 0; i < 3; i++)
                Assert.Single(Server.RequestsFor("/fault/" + i + ".bin"));
            Assert.Equal(3, Errors);
        }

        [Fact]
        public void LostConnectionAndFailedIPRedialThenTheDownloadGoesOn()
        {
            // With the dialer on, the first answer ("lost" or "ipfailed") leads to a redial, and
            // the second call reads the file path.
            RaptorSettings.Dialer.UseDialer = true;
            Server.Files["/files/f.bin"] = Content(3000, 8);
            Server.Files["/files/g.bin"] = Content(3000, 9);
            RaptorCore.MainTable.AddDownloads(Faults("lost,/files/f.bin", "ipfailed,/files/g.bin"), true, false);
            WaitIdle();

            Assert.Equal(new[] { TableRowState.Completed, TableRowState.Completed }, Statuses());
            // Two redials give four log lines and set the redial count to 2.
            Assert.Equal(new[] { "/disconnect", "Provider user secret", "/disconnect", "Provider user secret" }, Dialed());
            Assert.Equal(2, _redials);
            Assert.Equal(Server.Files["/files/f.bin"], File.ReadAllBytes(Path.Combine(Downloads, "0.bin")));
            Assert.Contains("Cookie: session=fault", Server.RequestsFor("/files/g.bin")[0]);
        }

        [Fact]
        public void PluginsCountDownAndMessagesReachTheStatusBarTranslated()
        {
            RaptorCore.MainTable.AddDownloads(Faults("talk"), true, false);
            WaitIdle();

            // Messages is filled from engine threads under the same lock.
            lock (Messages)
            {
                Assert.Contains("The plug-in asks to wait 30 sec\nthen the download begins.", Messages);
                Assert.Contains("The connection is lost.", Messages);
                // Of the two plug-in messages, only the one sent with true is expected on the
                // status bar.
                Assert.DoesNotContain("The IP change failed.", Messages);
            }
        }
    }
}
