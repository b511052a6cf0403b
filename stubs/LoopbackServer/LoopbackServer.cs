// Part of the local stand-ins for the data services (stubs/DatamartServer, stubs/DataServiceServer): the HTTP
// listener on 127.0.0.1 they share, with its data folder, its port, the reply and the console start.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LoopbackServer
{
    public abstract class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string DataFolder { get; }
        public int Port { get; }
        /// <summary>Адрес для настройки программы (без завершающего слеша)</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port;

        /// <param name="port">0 - свободный порт</param>
        protected Server(string dataFolder, int port)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Port = port > 0 ? port : FreePort();
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>Отвечает на запрос (через Reply)</summary>
        protected abstract void Handle(HttpListenerRequest req, HttpListenerResponse res);

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx.Request, ctx.Response); }
                catch (Exception e)
                {
                    try { Reply(ctx.Response, 500, "text/plain", e.Message); }
                    catch (Exception) { } // the caller has gone
                }
            }
        }

        protected static void Reply(HttpListenerResponse res, int status, string contentType, string text)
        {
            Reply(res, status, contentType, Encoding.UTF8.GetBytes(text));
        }

        protected static void Reply(HttpListenerResponse res, int status, string contentType, byte[] body)
        {
            try
            {
                res.StatusCode = status;
                res.ContentType = contentType;
                res.ContentLength64 = body.Length;
                res.OutputStream.Write(body, 0, body.Length);
            }
            finally
            {
                res.Close();
            }
        }

        /// <summary>Консольный запуск: работает до Ctrl+C</summary>
        public static void RunUntilCancelled(Server server, string name)
        {
            using (server)
            {
                Console.WriteLine("{0} stand-in on {1}, data in {2}. Ctrl+C stops it.", name, server.BaseUrl, server.DataFolder);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
