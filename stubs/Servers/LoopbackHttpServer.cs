// The plain HTTP listener that the two game-server stand-ins (TalreRiaServer, ServiceBusServer)
// share: it listens on loopback (127.0.0.1) only, takes requests sent straight to it and requests
// sent to it as an HTTP proxy (http_proxy=http://127.0.0.1:PORT, absolute URI in the request
// line), and hands each to the stand-in whose host or path it names. One request per connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServers
{
    internal delegate HttpAnswer HttpHandler(string method, Uri url, byte[] body);

    internal sealed class HttpAnswer
    {
        public int Status = 200;
        public string ContentType = "text/plain";
        public byte[] Body = new byte[0];

        public static HttpAnswer Text(string contentType, string text)
        {
            return new HttpAnswer { ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }
    }

    internal sealed class LoopbackHttpServer
    {
        static readonly Dictionary<int, LoopbackHttpServer> _servers = new Dictionary<int, LoopbackHttpServer>();

        readonly TcpListener _listener;
        readonly List<(string Host, string Path, HttpHandler Handler)> _routes = new List<(string, string, HttpHandler)>();

        LoopbackHttpServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        /// <summary>Routes requests for host (or, sent straight here, for path) to handler on
        /// port, starting the listener there if none runs yet.</summary>
        public static void AddRoute(int port, string host, string path, HttpHandler handler)
        {
            lock (_servers)
            {
                if (!_servers.TryGetValue(port, out var server))
                    _servers[port] = server = new LoopbackHttpServer(port);
                lock (server._routes)
                {
                    server._routes.RemoveAll(r => r.Host == host);
                    server._routes.Add((host, path, handler));
                }
            }
        }

        /// <summary>Drops host's route on every port; a listener left with no route stops.</summary>
        public static void RemoveRoute(string host)
        {
            lock (_servers)
            {
                foreach (var port in new List<int>(_servers.Keys))
                {
                    var server = _servers[port];
                    lock (server._routes)
                    {
                        server._routes.RemoveAll(r => r.Host == host);
                        if (server._routes.Count > 0)
                            continue;
                    }
                    server._listener.Stop();
                    _servers.Remove(port);
                }
            }
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var requestLine = ReadLine(stream);
                    if (string.IsNullOrEmpty(requestLine))
                        return;
                    var parts = requestLine.Split(' ');
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                    {
                        var colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }

                    if (headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");

                    var body = ReadBody(stream, headers);
                    headers.TryGetValue("Host", out var host);
                    // A proxied request names the absolute URI; a direct one only its path.
                    var url = parts.Length > 1 && Uri.TryCreate(parts[1], UriKind.Absolute, out var absolute)
                        ? absolute
                        : new Uri("http://" + (host ?? "127.0.0.1") + (parts.Length > 1 ? parts[1] : "/"));

                    var answer = Dispatch(parts[0], url, body);
                    Write(stream, "HTTP/1.1 " + answer.Status + " " + (answer.Status == 200 ? "OK" : "Not Found") + "\r\n" +
                                  "Content-Type: " + answer.ContentType + "\r\n" +
                                  "Content-Length: " + answer.Body.Length + "\r\n" +
                                  "Connection: close\r\n\r\n");
                    stream.Write(answer.Body, 0, answer.Body.Length);
                    stream.Flush();
                }
                catch (Exception)
                {
                    // A broken request only loses its own connection.
                }
            }
        }

        HttpAnswer Dispatch(string method, Uri url, byte[] body)
        {
            HttpHandler handler = null;
            lock (_routes)
            {
                foreach (var r in _routes)
                {
                    if (string.Equals(url.Host, r.Host, StringComparison.OrdinalIgnoreCase) ||
                        (url.IsLoopback && url.AbsolutePath.StartsWith(r.Path, StringComparison.OrdinalIgnoreCase)))
                    {
                        handler = r.Handler;
                        break;
                    }
                }
            }
            return (handler == null ? null : handler(method, url, body))
                ?? new HttpAnswer { Status = 404, Body = Encoding.UTF8.GetBytes("No such service here.") };
        }

        static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
        {
            var body = new MemoryStream();
            if (headers.TryGetValue("Transfer-Encoding", out var te) && te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                int size;
                while ((size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0)
                {
                    Copy(stream, body, size);
                    ReadLine(stream);
                }
                while (!string.IsNullOrEmpty(ReadLine(stream))) { }
            }
            else if (headers.TryGetValue("Content-Length", out var cl))
            {
                Copy(stream, body, int.Parse(cl));
            }
            return body.ToArray();
        }

        static void Copy(Stream from, Stream to, int count)
        {
            var buffer = new byte[8192];
            while (count > 0)
            {
                var read = from.Read(buffer, 0, Math.Min(buffer.Length, count));
                if (read <= 0)
                    throw new EndOfStreamException();
                to.Write(buffer, 0, read);
                count -= read;
            }
        }

        static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                    bytes.Add((byte)b);
            }
            return b < 0 && bytes.Count == 0 ? null : Encoding.ASCII.GetString(bytes.ToArray());
        }

        static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
