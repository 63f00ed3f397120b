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

        int _bufferSize, _delay;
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

        public AsyncDownloader(int bufferSize, int timeout)
        {
            _bufferSize = bufferSize;
            _delay = timeout;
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

        public void Download(object args)
        {
            HttpWebResponse resp = null;
            Stream str = null;
            FileStream fs = null;
            
            try
            {
                string[] arg = (string[])args;
                string link = arg[0];
                string fileName = arg[1];

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(link);
                req.AllowAutoRedirect = true;

                if (WebHeaders != null)
                    req.Headers = WebHeaders;

                req.Proxy = Proxy;
                resp = (HttpWebResponse)req.GetResponse();
                str = resp.GetResponseStream();

                DownProgressEventArgs pea = new DownProgressEventArgs(link);
                pea.FileSize = resp.ContentLength;

                fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);

                int rr = -1;
                long total = 0;
                DateTime dtTime = System.DateTime.Now, dtNow;
                while (rr != 0)
                {
                    rr = str.Read(buffer, 0, _bufferSize);
                    fs.Write(buffer, 0, rr);
                    total += rr;

                    if (rr != 0)
                    {
                        dtNow = DateTime.Now;
                        TimeSpan ts = dtNow - dtTime;

                        pea.Received = total;
                        pea.Time = Convert.ToInt32(ts.TotalSeconds);
                        if (ProgressChanged != null) 
                            ProgressChanged.Invoke(this, pea); // update
                    }
                    if (abortReq)
                        break;
                    Thread.Sleep(_delay); // slow down
                }

                if (DownloadCompleted != null)
                    DownloadCompleted.Invoke(this, new AsyncCompletedEventArgs(null, abortReq, null)); // download complete
            }
            catch (ThreadAbortException) // while stoping thread
            {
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
                if(str != null)
                    str.Close();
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
                if (!thr.Join(500)) thr.Abort();
            }
            catch { }
        }
    }
}
