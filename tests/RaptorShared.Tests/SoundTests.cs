/*
 * Tests the sounds played through RaptorCore.Sounds, using the per-sound Use flags as the visible
 * result: a missing file clears only its own flag, nothing is checked while sounds are off, and
 * ExitRaptor runs in its own message loop because it is expected to end the application.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Raptor.Core;
using Raptor.Settings;
using Xunit;

namespace Raptor.Tests
{
    public class SoundTests : RaptorTest
    {
        [Fact]
        public void SoundsWhoseFilesExistPlayAndStayOn()
        {
            // Uses the default sound files on a clean key; the flags staying true show each file
            // was found.
            RaptorCore.Sounds.Add();
            RaptorCore.Sounds.Completed();
            RaptorCore.Sounds.CompletedAll();
            RaptorCore.Sounds.Error();

            Assert.True(RaptorSettings.Sound.UseRaptorAddSound);
            Assert.True(RaptorSettings.Sound.UseRaptorCompletedSound);
            Assert.True(RaptorSettings.Sound.UseRaptorCompletedAllSound);
            Assert.True(RaptorSettings.Sound.UseRaptorErrorSound);
        }

        [Fact]
        public void MissingFileTurnsOnlyThatSoundOff()
        {
            RaptorSettings.Sound.RaptorErrorSoundFile = @"Sounds\Missing.mp3";
            RaptorCore.Sounds.Error();
            RaptorCore.Sounds.Add();

            Assert.False(RaptorSettings.Sound.UseRaptorErrorSound);
            Assert.True(RaptorSettings.Sound.UseRaptorAddSound);
        }

        [Fact]
        public void SoundsOffPlaysNothing()
        {
            RaptorSettings.Sound.UseSounds = false;
            RaptorSettings.Sound.RaptorErrorSoundFile = @"Sounds\Missing.mp3";
            // With UseSounds false the missing file is never reached, so its flag stays on.
            RaptorCore.Sounds.Error();

            Assert.True(RaptorSettings.Sound.UseRaptorErrorSound);
        }

        [Fact]
        public void ExitRaptorPlaysTheExitSoundThenEndsTheApplication()
        {
            RaptorSettings.Sound.UseRaptorExitSound = true;
            Assert.True(ExitEndsTheMessageLoop());
            Assert.True(RaptorSettings.Sound.UseRaptorExitSound);
        }

        /// <summary> Runs ExitRaptor in an application's message loop; true when the loop ended. Mono ends only one loop a process. </summary>
        private static bool ExitEndsTheMessageLoop()
        {
            Thread ui = new Thread(() =>
            {
                EventHandler exit = null;
                exit = (sender, e) =>
                {
                    // The handler removes itself first, so ExitRaptor is called once, on the first
                    // idle after the loop starts.
                    Application.Idle -= exit;
                    RaptorCore.Sounds.ExitRaptor();
                };
                Application.Idle += exit;
                Application.Run();
            });
            // A background thread, so a loop that never ends does not keep the test process alive
            // once Join gives up after 10 seconds.
            ui.IsBackground = true;
            ui.Start();
            return ui.Join(10000);
        }
    }
}
