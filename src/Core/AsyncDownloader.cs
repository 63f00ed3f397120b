/*
 * Downloads one HTTP resource to a local file on a worker thread, reading through a fixed-size
 * buffer and sleeping after each read to slow the transfer. Start clears the abort flag and runs
 * Download on a new thread with the link and the file name. After each non-empty read the loop
 * raises ProgressChanged and then checks the flag. DownloadCompleted reports the outcome when the
 * loop ends, is cancelled or fails. Stop sets the flag and aborts the thread if it has not
 * finished within half a second.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

using Raptor.Shared;
using System.ComponentModel;

namespace Raptor.Core
{
    class AsyncDownloader
    {
        public event EventHandler<DownProgressEventArgs> ProgressChanged;
        public event AsyncCompletedEventHandler DownloadCompleted;

        /// <summary>
        /// With the defaults, a 10 KB buffer and a 30 ms pause per read cap throughput near 10240 /
        /// 0.03 ≈ 333 KB/s, before network time is counted.
        /// </summary>
        int _bufferSize, _delay;
        /// <summary>
        /// Allocated once per instance and reused by every read of every download started from it.
        /// </summary>
        byte[] buffer;
        Thread thr;
        bool abortReq;

        WebProxy _proxy;
        WebHeaderCollection _headers;

        public AsyncDownloader()
        {
            _bufferSize = 10 * 1024;
            _delay = 30;
            Initialize();
        }

        public AsyncDownloader(int bufferSize, int delay)
        {
            _bufferSize = bufferSize;
            _delay = delay;
            Initialize();
        }

        void Initialize()
        {
            buffer = new byte[_bufferSize];
            thr = new Thread(new ParameterizedThreadStart(Download));
        }

        public WebProxy Proxy
        {
            get { return _proxy; }
            set { _proxy = value; }
        }

        public WebHeaderCollection WebHeaders
        {
            get { return _headers; }
            set { _headers = value; }
        }

        /// <summary>
        /// args must be a string[] holding the URL and then the destination path; any other shape
        /// throws inside the try and is reported through DownloadCompleted as an error.
        /// </summary>
        public void Download(object args)
        {
            HttpWebResponse resp = null;
            Stream stream = null;
            FileStream fs = null;
            
            try
            {
                string[] arg = (string[])args;
                string link = arg[0];
                string fileName = arg[1];

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(link);
                req.AllowAutoRedirect = true;

                // A non-null collection replaces the request's headers outright.
                if (WebHeaders != null)
                    req.Headers = WebHeaders;

                req.Proxy = Proxy;
                resp = (HttpWebResponse)req.GetResponse();
                stream = resp.GetResponseStream();

                DownProgressEventArgs progress = new DownProgressEventArgs(link);
                // ContentLength is -1 when the server sends no length, so handlers must not assume
                // FileSize is positive.
                progress.FileSize = resp.ContentLength;

                fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);

                // Starting at -1 forces the first pass; a read of 0 marks end of stream and ends
                // the loop after writing nothing.
                int read = -1;
                long total = 0;
                DateTime started = DateTime.Now;
                while (read != 0)
                {
                    read = stream.Read(buffer, 0, _bufferSize);
                    fs.Write(buffer, 0, read);
                    total += read;

                    if (read != 0)
                    {
                        TimeSpan ts = DateTime.Now - started;

                        // The same progress object is updated and handed to every event, so a
                        // handler that keeps it sees later values; Time rounds elapsed seconds,
                        // e.g. 2.6 s gives 3.
                        progress.Received = total;
                        progress.Time = Convert.ToInt32(ts.TotalSeconds);
                        if (ProgressChanged != null) 
                            ProgressChanged.Invoke(this, progress); // update
                    }
                    if (abortReq)
                        break;
                    Thread.Sleep(_delay); // slow down
                }

                // Cancelled is true here only when the loop left through the abort flag.
                if (DownloadCompleted != null)
                    DownloadCompleted.Invoke(this, new AsyncCompletedEventArgs(null, abortReq, null)); // download complete
            }
            catch (ThreadAbortException) // while stoping thread
            {
                // ResetAbort stops the abort from propagating, so the thread can end normally
                // after reporting cancellation.
                Thread.ResetAbort();
                if (DownloadCompleted != null)
                    DownloadCompleted.Invoke(this, new AsyncCompletedEventArgs(null, true, null)); 
            }
            catch (Exception ex)
            {
                if (DownloadCompleted != null)
                    DownloadCompleted.Invoke(this, new AsyncCompletedEventArgs(ex, false, null)); // some error
            }
            finally
            {
                if(fs != null)
                    fs.Close();
                if(stream != null)
                    stream.Close();
                if(resp != null)
                    resp.Close();
            }
        }

        public void Start(string link, string fileName)
        {
            abortReq = false;
            thr = new Thread(new ParameterizedThreadStart(Download));
            thr.Start(new string[] { link, fileName });
        }

        public void Stop()
        {
            try
            {
                abortReq = true;
                // The loop checks the flag about every _delay ms, so Join usually succeeds; any
                // exception from Join or Abort is swallowed.
                if (!thr.Join(500)) thr.Abort();
            }
            catch { }
        }
    }
}
