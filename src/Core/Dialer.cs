/*
 * Runs external commands to hang up and to dial a connection, each as a hidden child process whose
 * exit is signalled through an auto-reset event so the caller can wait with a time limit. Dial and
 * HangUp choose either rasdial or a command from RaptorSettings. They block until the process
 * exits or the limit passes, raise their event only on a timely exit, and return the exit code, or
 * -1 while the process still runs. Redial chains the two with configured pauses. Construction
 * throws unless SecurityCheck.Unlocked is true.
 */
using System;
using System.Diagnostics;
using System.Security.Permissions;

using Raptor.Settings;
using System.Threading;

namespace Raptor.Core
{
    public class Dialer : IDisposable
    {
        public event EventHandler HangUpDone;
        public event EventHandler DialDone;
        public event EventHandler RedialDone;

        /// <summary>
        /// Reset before each start and set from the Exited handlers, so a signal left from an
        /// earlier run cannot end the next wait early.
        /// </summary>
        EventWaitHandle hangUpExited = new AutoResetEvent(false),
            dialExited = new AutoResetEvent(false);

        Process hangUp, dialer;
        private bool disposed = false;

        public Dialer()
        {
            if (!SecurityCheck.Unlocked)
                throw new System.Security.SecurityException();
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        ~Dialer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Explicit disposal closes the wait handles and processes; the finalizer path only marks
        /// the instance disposed, since managed objects may already have been finalized.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing) // Если явное освобождение
                {
                    dialExited.Close();
                    hangUpExited.Close();
                    if (hangUp != null)
                        hangUp.Dispose();
                    if (dialer != null)
                        dialer.Dispose();
                }
            }

            disposed = true;
        }

        /// <summary>
        /// LinkDemand requires the immediate caller to hold unrestricted environment permission
        /// under code access security.
        /// </summary>
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand,
        Unrestricted = true)]
        public int Redial()
        {
            HangUp();
            // HDelay and DDelay go to Thread.Sleep, so they are milliseconds. RedialDone fires
            // even if either step ran out of time, and the result is the dial's exit code or -1.
            System.Threading.Thread.Sleep(RaptorSettings.Dialer.HDelay);
            Dial();
            System.Threading.Thread.Sleep(RaptorSettings.Dialer.DDelay);
            if (RedialDone != null)
                RedialDone.Invoke(this, EventArgs.Empty);
            return dialer.HasExited ? dialer.ExitCode : -1;
        }

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted=true)]
        public int Dial()
        {
            dialer = InitProc();

            if (RaptorSettings.Dialer.ExtendedDial)
            {
                dialer.StartInfo.FileName = RaptorSettings.Dialer.EDialCommand;
                dialer.StartInfo.Arguments = RaptorSettings.Dialer.EDialArgs;
            }
            else
            {
                dialer.StartInfo.FileName = "rasdial";
                dialer.StartInfo.Arguments = RaptorSettings.Dialer.DialArguments;
            }

            dialer.Exited += new EventHandler(Dial_Finished);
            dialExited.Reset();
            dialer.Start();
            
            // MaxDialTime is in seconds, e.g. 30 waits up to 30000 ms; on timeout DialDone is not
            // raised.
            if (dialExited.WaitOne(RaptorSettings.Dialer.MaxDialTime * 1000, false))
            {
                if (DialDone != null)
                    DialDone.Invoke(this, EventArgs.Empty);
            }
            
            return dialer.HasExited ? dialer.ExitCode : -1;
        }

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted=true)]
        public int HangUp()
        {
            hangUp = InitProc();
            
            if (RaptorSettings.Dialer.ExtendedHangUp)
            {
                hangUp.StartInfo.FileName = RaptorSettings.Dialer.EHangUpCommand;
                hangUp.StartInfo.Arguments = RaptorSettings.Dialer.EHangUpArgs;
            }
            else
            {
                hangUp.StartInfo.FileName = "rasdial";
                hangUp.StartInfo.Arguments = "/disconnect";
            }

            hangUp.Exited += new EventHandler(HangUp_Finished);
            hangUpExited.Reset();
            hangUp.Start();

            // MaxHangUpTime is likewise in seconds, and HangUpDone is raised only when the process
            // exited in time.
            if (hangUpExited.WaitOne(RaptorSettings.Dialer.MaxHangUpTime * 1000, false))
            {
                if (HangUpDone != null)
                    HangUpDone.Invoke(this, EventArgs.Empty);
            }

            return hangUp.HasExited ? hangUp.ExitCode : -1;
        }

        private static Process InitProc()
        {
            Process p = new Process();
            p.StartInfo.CreateNoWindow = true;
            // CreateNoWindow only takes effect with UseShellExecute false, and Exited is raised
            // only because EnableRaisingEvents is set.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.EnableRaisingEvents = true;
            return p;
        }

        void Dial_Finished(object sender, EventArgs e)
        {
            if(dialExited != null)
                dialExited.Set();
        }

        void HangUp_Finished(object sender, EventArgs e)
        {
            if (hangUpExited != null)
                hangUpExited.Set();
        }
    }
}
