// Stands in for the app's outside servers on 127.0.0.1: the CDN (files of stubs/cdn, folders served
// as password-zipped X.zip on the fly), the activation (licence) server, which always refuses, and
// the IP-location service, which has no location data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace Player
{
    public class StandInServer : IDisposable
    {
        private readonly string root;
        private readonly HttpListener listener = new HttpListener();
        // The product whose serials the activation server knows, fixed when it starts.
        private readonly string product = AppConst.ProductType;

        /// <summary>
        /// CDN paths (relative to the CDN root) answered to a GET with 200, in order. Lock it to read.
        /// </summary>
        public readonly List<string> Served = new List<string>();

        public int Port { get; private set; }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public StandInServer(string cdnRoot)
        {
            root = Path.GetFullPath(cdnRoot).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            for (int tries = 0; ; tries++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listener.Prefixes.Clear();
                listener.Prefixes.Add(BaseUrl);
                try
                {
                    listener.Start();
                    break;
                }
                catch (HttpListenerException)
                {
                    if (tries >= 5)
                    {
                        throw;
                    }
                }
            }
            new Thread(Accept) { IsBackground = true, Name = "StandInServer" }.Start();
        }

        public void Dispose()
        {
            try
            {
                listener.Close();
            }
            catch (Exception)
            {
            }
        }

        private void Accept()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Handle(ctx)) { IsBackground = true }.Start();
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            HttpListenerResponse resp = ctx.Response;
            try
            {
                HttpListenerRequest req = ctx.Request;
                string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
                var q = req.QueryString;
                if (path.StartsWith("/cdn/"))
                {
                    Cdn(path.Substring(5), req.HttpMethod, resp);
                }
                else if (path == "/ActivatePackage.ashx")
                {
                    // A licence server: no serial is ever accepted.
                    Send(resp, 200, q["product"] == product ? "{\"_no\":4002}" : "{\"_no\":4008}", "application/json");
                }
                else if (path == "/GetUserActivate.ashx")
                {
                    Send(resp, 200, "{\"" + AppConst.UserActivate + "\":false}", "application/json");
                }
                else if (path == "/iplocation")
                {
                    // No location data is held, so no address (loopback and private ones included)
                    // can be located.
                    string ip = string.IsNullOrEmpty(q["ip"]) ? req.RemoteEndPoint.Address.ToString() : q["ip"];
                    Send(resp, 200, "{\"status\":1,\"message\":\"no location for " + ip.Replace("\\", "").Replace("\"", "") + "\"}", "application/json");
                }
                else
                {
                    Send(resp, 404, "not found", "text/plain");
                }
            }
            catch (Exception e)
            {
                try
                {
                    Send(resp, 500, e.Message, "text/plain");
                }
                catch (Exception)
                {
                }
            }
        }

        private void Cdn(string rel, string method, HttpListenerResponse resp)
        {
            string full = Path.GetFullPath(Path.Combine(root, rel.Replace('/', Path.DirectorySeparatorChar)));
            byte[] body = null;
            if (full.StartsWith(root, StringComparison.Ordinal) && (method == "GET" || method == "HEAD"))
            {
                string dir = full.EndsWith(".zip") ? full.Substring(0, full.Length - 4) : null;
                if (File.Exists(full))
                {
                    body = File.ReadAllBytes(full);
                }
                else if (dir != null && Directory.Exists(dir))
                {
                    body = ZipFolder(dir);
                }
            }
            if (body == null)
            {
                Send(resp, 404, "not found", "text/plain");
                return;
            }
            if (method == "GET")
            {
                lock (Served)
                {
                    Served.Add(rel);
                }
            }
            Send(resp, 200, body, "application/octet-stream", method == "HEAD");
        }

        /// <summary>
        /// The folder's files zipped with entries relative to it, encrypted with AppConst.ZipPwd as
        /// the publisher's packages are.
        /// </summary>
        private static byte[] ZipFolder(string dir)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipOutputStream zip = new ZipOutputStream(ms))
            {
                zip.Password = AppConst.ZipPwd;
                zip.SetLevel(6);
                string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    byte[] data = File.ReadAllBytes(f);
                    string name = f.Substring(dir.Length).TrimStart('/', '\\').Replace('\\', '/');
                    zip.PutNextEntry(new ZipEntry(name) { DateTime = File.GetLastWriteTime(f), Size = data.Length });
                    zip.Write(data, 0, data.Length);
                    zip.CloseEntry();
                }
            }
            return ms.ToArray();
        }

        private static void Send(HttpListenerResponse resp, int status, string text, string type)
        {
            Send(resp, status, Encoding.UTF8.GetBytes(text), type + "; charset=utf-8", false);
        }

        private static void Send(HttpListenerResponse resp, int status, byte[] body, string type, bool head)
        {
            resp.StatusCode = status;
            resp.ContentType = type;
            resp.ContentLength64 = body.Length;
            if (!head)
            {
                resp.OutputStream.Write(body, 0, body.Length);
            }
            resp.OutputStream.Close();
            resp.Close();
        }
    }
}
