/*
 * Serves HTTP/1.0 answers on a loopback port for download tests. The constructor starts the
 * listener and an accept thread; each connection gets its own thread, which records the request
 * head in Requests, looks up the path in Files, writes the answer and closes. Tests fill Files
 * first, read RequestsFor afterwards, and set Release to let held answers finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Raptor.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 for the download tests: answers /files/ paths from Files and 404 for the rest,
    /// and holds /slow/ answers after their first byte until Release is set. Asked for an absolute link, it answers as a proxy.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which Port reads from the started listener.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly List<string> Requests = new List<string>();
        public readonly ManualResetEvent Release = new ManualResetEvent(false);

        public TestServer()
        {
            _listener.Start();
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public string Link(string path)
        {
            return "http://127.0.0.1:" + Port + path;
        }

        /// <summary> The request heads the server got for a path. </summary>
        public List<string> RequestsFor(string path)
        {
            lock (Requests)
            {
                // The second space-separated field of the request line is the target; EndsWith
                // matches it whether it was sent as a path or as an absolute link through a proxy.
                return Requests.FindAll(head => head.Split(' ')[1].EndsWith(path, StringComparison.Ordinal));
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    // Blocks until a client connects; once Dispose stops the listener this throws,
                    // and the catches below end the loop.
                    TcpClient client = _listener.AcceptTcpClient();
                    Thread serve = new Thread(() => Serve(client));
                    serve.IsBackground = true;
                    serve.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string head = "";
                    string line;
                    // Reads head lines up to the blank line that ends them, or up to the end of
                    // the stream.
                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                        head += line + "\n";
                    lock (Requests)
                        Requests.Add(head);

                    // Resolving against a dummy base turns a plain path into a URI, while an
                    // absolute target keeps its own, so both kinds of request reach the same Files
                    // key.
                    string path = new Uri(new Uri("http://server"), head.Split(' ')[1]).AbsolutePath;
                    byte[] body;
                    string status = "200 OK";
                    if (!Files.TryGetValue(path, out body))
                    {
                        status = "404 Not Found";
                        body = new byte[0];
                    }
                    byte[] header = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(header, 0, header.Length);
                    // For a /slow/ path one body byte is written and flushed, so the client sees
                    // the answer start; the rest then waits up to 20 seconds for Release.
                    int held = path.StartsWith("/slow/", StringComparison.Ordinal) ? 1 : 0;
                    stream.Write(body, 0, held);
                    stream.Flush();
                    if (held > 0)
                        Release.WaitOne(20000);
                    stream.Write(body, held, body.Length - held);
                }
                catch (IOException)
                {
                }
            }
        }

        public void Dispose()
        {
            // Setting Release first lets any held answer finish instead of waiting out its 20
            // seconds.
            Release.Set();
            _listener.Stop();
        }
    }
}
