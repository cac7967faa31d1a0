// Stand-in for the app's content servers (catalog, models, bundles, hotfix, updates): one HTTP
// server on 127.0.0.1 that the process's http_proxy points at. It serves <root>/<host>/<path>;
// a file named "<path>?<query>" answers that query exactly, else the file without the query
// answers. Missing files get 404. Each request is logged, and kept in Requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Server
{
    public sealed class ContentServer : IDisposable
    {
        readonly TcpListener m_Listener;
        readonly List<string> m_Requests = new List<string>();
        public string Root { get; set; }
        public int Port { get; }

        public ContentServer(string root, int port = 0)
        {
            Root = root;
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "content server" }.Start();
        }

        public List<string> Requests { get { lock (m_Requests) return new List<string>(m_Requests); } }
        public void ClearRequests() { lock (m_Requests) m_Requests.Clear(); }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_Listener.AcceptTcpClient(); } catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var head = new StringBuilder();
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    head.Append((char)b);
                    if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n") break;
                }
                var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
                var parts = lines[0].Split(' ');
                if (parts.Length < 2) return;
                string target = parts[1], host = null;
                foreach (var l in lines)
                    if (l.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = l.Substring(5).Trim();
                if (target.StartsWith("http://")) { var u = new Uri(target); host = u.Host; target = u.PathAndQuery; }
                else if (host != null && host.Contains(":")) host = host.Substring(0, host.IndexOf(':'));
                lock (m_Requests) m_Requests.Add("http://" + host + target);
                var file = Resolve(host, Uri.UnescapeDataString(target));
                byte[] body = file != null ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes("Not Found");
                var status = file != null ? "200 OK" : "404 Not Found";
                UnityEngine.Debug.Log("[Server] " + status + " http://" + host + target);
                var header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                try
                {
                    stream.Write(header, 0, header.Length);
                    if (parts[0] != "HEAD") stream.Write(body, 0, body.Length);
                }
                catch (IOException) { }
            }
        }

        string Resolve(string host, string target)
        {
            int q = target.IndexOf('?');
            string path = (q < 0 ? target : target.Substring(0, q)).TrimStart('/');
            var exact = Path.Combine(Root, host ?? "", target.TrimStart('/'));
            if (q >= 0 && File.Exists(exact)) return exact;
            var plain = Path.Combine(Root, host ?? "", path);
            return File.Exists(plain) ? plain : null;
        }

        public void Dispose() { m_Listener.Stop(); }
    }
}
