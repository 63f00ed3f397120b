/*
 * Runs one download at a time on a background worker, driven by a long-lived manager thread that
 * reacts to start, stop and exit requests. Start, Stop and Exit only set flags under a shared lock
 * and signal an auto-reset event. The manager wakes on that event and handles the flags in a fixed
 * order: exit, then stop (abort the worker), then start (spawn a new worker). The worker asks a
 * plugin for a direct link, retrying or waiting on known plugin errors. It then blocks on a second
 * event until the downloader reports completion, while a one-second timer forwards the shared
 * progress object to listeners.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Security;
using System.Globalization;
using Raptor.Shared;
using Raptor.Settings;

namespace Raptor.Core
{
    public class DownCore
    {


        /// <summary>
        /// These events are raised on whichever thread calls the matching Call method: the worker
        /// thread, the timer thread, or plugin and downloader callbacks. Handlers run synchronously
        /// on that thread.
        /// </summary>
        public event EventHandler<StatusBarMessageEventArgs> StatusBarMessage;
        public event EventHandler<DownProgressEventArgs> DownloadProgressChanged;
        public event EventHandler DownloadCompleted;
        public event EventHandler DownloadError;

        /// <summary>
        /// Guards the command flags below; ThreadManager holds it for a whole pass of command
        /// handling.
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// Separate lock for the busy flag, so IsBusy can be read or written without taking locker.
        /// </summary>
        private object blocker = new object();
        /// <summary>
        /// Besides meaning "a download is running", this flag is reused by DownloadFile and
        /// OnDownloadFileCompleted as the failure marker of the last transfer.
        /// </summary>
        private bool _busy = false;


        //EventWaitHandler for managing commands
        private EventWaitHandle command =
            new AutoResetEvent(false);
        //EventWaitHandler for asynchronous dowload

        private EventWaitHandle asyncDown =
            new AutoResetEvent(false);
        //Thread manages commands
        private Thread _thrManager;
        //Thread to download files
        private Thread _workThread;


        /// <summary>
        /// Read-only here; ThreadManager clears and restores _startCommand directly while it
        /// already holds locker.
        /// </summary>
        protected bool StartCommand
        {
            get
            {
                lock (locker)
                {
                    return _startCommand;
                }
            }
        }
        /// <summary>
        /// Setting the parameters also raises the start flag, so a single assignment both stores
        /// the request and queues it.
        /// </summary>
        protected object StartParams
        {
            get
            {
                lock (locker)
                {
                    return _startParams;
                }
            }
            set
            {
                lock (locker)
                {
                    _startParams = value;
                    _startCommand = true;
                }
            }
        }

        /// <summary>
        /// Once true, it is never reset in this class; ThreadManager leaves its loop at the end of
        /// the pass that sees it.
        /// </summary>
        protected bool ExitCommand
        {
            get
            {
                lock (locker)
                {
                    return _exitCommand;
                }
            }
            set
            {
                lock (locker)
                {
                    _exitCommand = value;
                }
            }
        }

        /// <summary>
        /// Raising stop also cancels a start that has not yet been picked up, so a Start followed
        /// quickly by Stop results in no new download.
        /// </summary>
        protected bool StopCommand
        {
            set
            {
                lock (locker)
                {
                    _stopCommand = value;
                    if (value)
                    {
                        _startCommand = false;
                    }
                }
            }

            get
            {
                lock (locker)
                {
                    return _stopCommand;
                }
            }
        }


        /// <summary>
        /// True from the moment ThreadManager creates a worker until the worker finishes or its
        /// abort has been waited out.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (blocker)
                {
                    return _busy;
                }
            }
            set
            {
                lock (blocker)
                {
                    _busy = value;
                }
            }
        }


        /// <summary>
        /// Call one time to initialize the DownCore.
        /// </summary>
        public void Initialize()
        {
            // Initialize throws SecurityException and starts no thread unless
            // SecurityCheck.Unlocked is true.
            if (!SecurityCheck.Unlocked)
            {
                throw new SecurityException();
            }
            // The manager thread is not marked as background, so it keeps the process alive until
            // Exit makes its loop break.
            _thrManager = new Thread(ThreadManager);
            _thrManager.Start();
        }

        public void Start(string link, string fileName)
        {
                // The parameters are packed as an object array in the order [link, fileName],
                // which WorkThread unpacks by index.
                StartParams = new object[] { link, fileName };
                lock (locker)
                {
                    command.Set();
                }
        }

        /// <summary>
        /// Stop downloading and free resources related to the current download.
        /// </summary>
        public void Stop()
        {
            // Only requests the stop; the abort and the wait for the worker happen later on the
            // manager thread.
            StopCommand = true;
            lock (locker)
            {
                command.Set();
            }
        }

        public void Exit()
        {
            // Only sets the flag and wakes the manager; the exit itself happens asynchronously.
            ExitCommand = true;
            lock (locker)
            {
                command.Set();
            }
        }
        #region Thread and timers callback methods.
        /// <summary>
        /// Manages commands.
        /// </summary>
        private void ThreadManager()
        {

            while (true)
            {
                // Because command is an AutoResetEvent, several Set calls made before the manager
                // wakes collapse into one wakeup; the flags carry the state, so a single pass
                // handles every pending request.
                command.WaitOne();

                lock (locker)
                {
                    if (ExitCommand)
                    {
                        // Exit implies a stop, so the current worker is aborted in the stop branch
                        // just below during this same pass.
                        StopCommand = true;
                        command.Set();
                        // Releases a worker that may be blocked in DownloadFile waiting for the
                        // downloader.
                        asyncDown.Set();
                    }

                    if (StopCommand)
                    {
                        StopCommand = false;
                        try
                        {
                            if (_workThread != null)
                            {
                                _workThread.Abort();
                                // The abort is not awaited here; the loop after the lock polls the
                                // worker until it has really ended.
                                _abortCommand = true;
                            }
                            else
                            {
                                _abortCommand = false;
                                IsBusy = false;
                            }
                        }
                        catch (NullReferenceException)
                        {
                        }
                    }

                    #region Thread management.
                    if (StartCommand)
                    {
                        if (_workThread != null)
                        {
                            try
                            {
                                // The previous worker gets up to 100 ms to finish on its own
                                // before the new start is turned into a stop-then-start sequence.
                                if ((_workThread.ThreadState != System.Threading.ThreadState.Stopped) &&
                                    (_workThread.Join(100) == false))
                                {
                                    // Stop re-enters locker on the same thread, which Monitor
                                    // allows. It sets the stop flag, clears _startCommand and
                                    // signals command. Restoring _startCommand and continuing
                                    // makes the next pass abort the old worker first and only then
                                    // start the new one.
                                    Stop();
                                    _startCommand = true;
                                    continue;
                                }
                            }
                            catch (NullReferenceException)
                            {
                            }
                        }

                        _startCommand = false;
                        // Each download gets a fresh background thread, so workers never keep the
                        // process alive.
                        _workThread = new Thread(WorkThread);
                        _workThread.IsBackground = true;
                        IsBusy = true;
                        // StartParams is read again here, so if Start was called twice before this
                        // pass, only the later link and file name are used.
                        _workThread.Start(StartParams);
                    }
                    #endregion
                }
                //Waits, while the _abort command processing is in progress.
                while (_abortCommand)
                {
                    // A null worker means there is nothing to wait for, so the abort is treated as
                    // finished.
                    if (_workThread == null)
                    {
                        _abortCommand = false;
                        IsBusy = false;
                    }
                    else
                    {
                        try
                        {
                            // Polls in 100 ms steps. IsBusy stays true until Join reports that the
                            // aborted worker has ended, which also ends this loop through
                            // _abortCommand.
                            IsBusy = !_workThread.Join(100);
                        }
                        catch (NullReferenceException)
                        {
                            IsBusy = false;
                        }

                        _abortCommand = IsBusy;
                    }
                }

                // Reached after the exit pass has already stopped the worker and waited for it.
                if (ExitCommand)
                {
                    break;
                }
            }
        }


     
        /// <summary>
        /// Runs on the worker thread with the object array built by Start.
        /// </summary>
        private void WorkThread(object parameters)
        {
            AsyncDownloader downloader = null;

            try
            {
                string link = (string)((object[])parameters)[0];
                Uri uri = new Uri(link);
                string fileName = (string)((object[])parameters)[1];

                // The plugin is chosen by the link's URI; its CountDown and SendMessage events are
                // routed to the status bar.
                IDLPlugin plugin = PluginShared.GetPlugin(uri);

                plugin.CountDown += OnPluginCountDown;
                plugin.SendMessage += OnPluginSendMessage;

                // A null result means the plugin could not produce a usable link after retries or
                // on a fatal error; this is reported as an error without touching the downloader.
                Uri directLink = GetDirectLink(plugin, uri);
                if (directLink == null)
                {
                    CallDownloadError();
                    IsBusy = false;
                    return;
                }
                CallStatusBarMessage(StatusPanelState.Green,
                    RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, "Downloading"));

                downloader = new AsyncDownloader();
                // Proxy comes from ConnectionSettings.Proxy and is null when no proxy is
                // configured; the plugin's headers go with the request.
                downloader.Proxy = RaptorSettings.Connection.Proxy;
                downloader.WebHeaders = plugin.WebHeaders;
                downloader.DownloadCompleted += OnDownloadFileCompleted;
                downloader.ProgressChanged += OnDownloadProgressChanged;

                // The original page link, not the direct link, is passed on so that progress
                // reports are keyed by what the user entered.
                if (DownloadFile(downloader, directLink, fileName, uri.AbsoluteUri))
                {
                    CallDownloadCompleted();
                }
                else
                {
                    CallDownloadError();
                }
            }
            catch (ThreadAbortException)
            {
                // Cancelling the abort lets the finally block run and the thread end normally
                // instead of the abort being rethrown.
                System.Threading.Thread.ResetAbort();
            }
            finally
            {
                if (downloader != null)
                {
                    downloader.DownloadCompleted -= OnDownloadFileCompleted;
                    // Completion is unsubscribed before Stop, so stopping the downloader cannot
                    // set asyncDown or change IsBusy afterwards.
                    downloader.Stop();
                }

                if (eventTimer != null)
                {
                    try
                    {
                        // The timer is halted and disposed, then ticked once by hand so listeners
                        // receive the final progress and status.
                        eventTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        eventTimer.Dispose();
                        OnEventTimerTick(null);
                    }
                    catch
                    {
                    }

                    // Only runs when a timer exists, i.e. DownloadFile was reached; on earlier
                    // exits the busy flag is cleared by the error path or by the manager.
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Tries the plugin up to 5 times. Wait-type errors pause and retry; a 404 inside
        /// ConnectionLostException, CriticalServerException or UnknownException return null at
        /// once. Exception types not listed here are not caught. Example: five NeedToWaitException
        /// in a row give five waits and then null.
        /// </summary>
        private Uri GetDirectLink(IDLPlugin plugin, Uri link)
        {
            const int maxRetries = 5;
            for (int count = 0; count < maxRetries; count++)
            {
                try
                {
                    return plugin.GetDirectLink(link);
                }
                catch (NeedToWaitException ex)
                {
                    WaitOrRedial(ex.WaitingTime, "ServerAskToWait", StatusPanelState.Orange);
                }
                catch (ConnectionLostException ex)
                {
                    // ex.InnerException is dereferenced without a check, and the 404 is detected
                    // by a substring of its message.
                    if (ex.InnerException.Message.Contains("404"))
                    {
                        return null;
                    }
                    WaitOrRedial(TimeSpan.FromMinutes(5), "ConnectionLost", StatusPanelState.Red);
                }
                catch (IPFailedException)
                {
                    WaitOrRedial(TimeSpan.FromMinutes(5), "IPFailed", StatusPanelState.Red);
                }
                catch (CriticalServerException)
                {
                    return null;
                }
                catch (UnknownException)
                {
                    return null;
                }
            }

            return null;
        }
       
        /// <summary>
        /// Returns true only when OnDownloadFileCompleted saw neither an error nor a cancellation,
        /// which it signals by clearing IsBusy before releasing asyncDown.
        /// </summary>
        private bool DownloadFile(AsyncDownloader downloader, Uri directLink, string fileName, string link)
        {
            //Reinitialize DownProgress to display progress info in the statusbar using the timer.
            progress = new DownProgressEventArgs(link);
            // Ticks immediately and then every second until the worker's finally block stops it.
            eventTimer = new System.Threading.Timer(
                OnEventTimerTick, null, 0, 1000);
            //Reset asyncWait. 
            asyncDown.Reset();
            downloader.Start(directLink.AbsoluteUri, fileName);
            //Waits for completing.
            asyncDown.WaitOne();

            // If asyncDown was released by the manager's exit path instead of the downloader,
            // IsBusy is still true from the start and the result is false.
            if (IsBusy == false)
                return true;
            

            return false;
        }

        /// <summary>
        /// With the dialer enabled, it redials instead of waiting, and the time is ignored.
        /// Otherwise it counts down in whole minutes while posting a status message every second.
        /// </summary>
        private void WaitOrRedial(TimeSpan time, string messageKey, StatusPanelState panelColor)
        {
            if (RaptorSettings.Dialer.UseDialer)
            {
                RaptorCore.Dialer.Redial();
            }
            else
            {
                #region Waitng for start downloading.
                // The time is truncated to whole minutes: 5 minutes gives 300 one-second steps
                // showing 5, 4, 3, 2 and 1; 90 seconds gives only 60 steps; anything under one
                // minute gives no wait at all.
                for (int count = (int)time.TotalMinutes; count > 0; count--)
                {
                    for (int second = 0; second < 60; second++)
                    {
                        string text = RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, messageKey);
                        text += "\n";
                        text += RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, "NextTry");
                        text += " ";
                        text += Convert.ToString(count, CultureInfo.InvariantCulture);
                        text += RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, "min");

                        CallStatusBarMessage(panelColor, text);
                        // Each second is split into 20 sleeps of 50 ms, so an exit or abort cuts
                        // the wait short within about 50 ms.
                        for (int i = 0; i < 20; i++)
                        {
                            System.Threading.Thread.Sleep(50);
                            if (ExitCommand || _abortCommand)
                            {
                                return;
                            }
                        }
                    }
                }
                #endregion
            }
        }
        #endregion

        #region Event Handlers
        #region Events handlers of the asynchronous download



        /// <summary>
        /// Called by the timer and once more with null from WorkThread's finally block.
        /// </summary>
        private void OnEventTimerTick(Object none)
        {
            // Progress is forwarded only after size, received bytes and time are all positive, so
            // listeners never see a zero-sized or zero-time report.
            if (progress.FileSize > 0 && progress.Received > 0 && progress.Time > 0)
                CallDownloadProgressChanged();

            // After a successful completion Received equals FileSize, so the final tick does not
            // post "Downloading" again.
            if (progress.FileSize != progress.Received)
            {
                CallStatusBarMessage(StatusPanelState.Green,
                    RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, "Downloading"));
            }
        }

        #endregion

        #region Events handlers of plugin IDLPlugin

        // Plugin's message of how much time to wait. 
        private void OnPluginCountDown(object sender, PluginAskWaitEventArgs e)
        {
            string status;
            status = RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, "PluginAskToWait");
            status += " ";
            // TotalSeconds is a double formatted with the invariant culture, e.g. 30 seconds shows
            // as "30" and 1.5 seconds as "1.5".
            status += Convert.ToString(e.Time.TotalSeconds, CultureInfo.InvariantCulture);
            status += RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, "sec");
            status += "\n";
            status += RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, "ThenDownloadBegin");

            CallStatusBarMessage(StatusPanelState.Orange, status);

        }
        //Handler for a message which plugin passes which is to be shown in the statusbar.
        private void OnPluginSendMessage(object sender, PluginMessageEventArgs e)
        {
            // Messages with Show false are dropped; the message text is used as a translation key
            // rather than shown verbatim.
            if (e.Show == true)
            {
                string status;
                status = RaptorCore.LanguageManager.CurrentItem.Translate(LanguageBlock.Messages, e.Message);

                CallStatusBarMessage(StatusPanelState.Orange, status);
            }
        }

        #endregion
        private void OnDownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error == null && e.Cancelled == false)
            {
                this.IsBusy = false;
                // Marks the progress as complete so the last timer tick treats the file as fully
                // received.
                this.progress.Received = this.progress.FileSize;
            }
            else
            {
                // Error or cancellation leaves IsBusy true, which DownloadFile reads as failure.
                this.IsBusy = true;
            }
            // Must come after IsBusy is set, because DownloadFile reads it as soon as this wakes
            // it.
            asyncDown.Set();
        }

        /// <summary>
        /// Copies the downloader's figures into the shared progress object, which the timer
        /// publishes instead of forwarding this event directly.
        /// </summary>
        private void OnDownloadProgressChanged(object sender, DownProgressEventArgs e)
        {
            this.progress.FileSize = e.FileSize;
            this.progress.Received = e.Received;
            this.progress.Time = e.Time;
        }

        #endregion
        #region On...Chaged methods.
        protected void CallDownloadError()
        {
            if (DownloadError != null)
                DownloadError(this, EventArgs.Empty);
        }
        protected  void CallDownloadCompleted()
        {
            if (DownloadCompleted != null)
                DownloadCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Internal, so other core types can also post status text through this instance's event.
        /// </summary>
        internal void CallStatusBarMessage(StatusPanelState messageType, string message)
        {
            if (StatusBarMessage != null)
            {
                StatusBarMessageEventArgs e = new StatusBarMessageEventArgs(message, messageType);

                StatusBarMessage(this, e);
            }
        }

        protected void CallDownloadProgressChanged()
        {
            // The same progress instance is passed to every handler and is updated in place
            // between ticks.
            if (DownloadProgressChanged != null)
                DownloadProgressChanged(this, progress);
        }

        #endregion

        /// <summary>
        /// Replaced per download in DownloadFile; written by downloader callbacks and read by the
        /// timer thread.
        /// </summary>
        private DownProgressEventArgs progress;
        //Timer which calls events of status changing
        System.Threading.Timer eventTimer;
        /// <summary>
        /// Backing fields of the command properties; each is read or written under locker.
        /// </summary>
        private bool _startCommand = false;
        private object _startParams = null;
        private bool _exitCommand = false;
        private bool _stopCommand = false;
        /// <summary>
        /// Set by ThreadManager when a worker is aborted and cleared once that worker has ended;
        /// WaitOrRedial also reads it to cut waits short.
        /// </summary>
        private bool _abortCommand = false;
    }
}
