using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace DorviVio.Windows.FileActivity.Tests
{
    /// <summary>
    /// The service on 127.0.0.1 (a free port): SOAP 1.1 answers queued for an "asmx-file action"
    /// pair (the last one is repeated), and handlers for the download and upload .ashx pages.
    /// Every request is recorded with its query and body; anything else gets 404.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        public class Request
        {
            public string Path;
            public string Action;
            public string Query;
            public byte[] Body;
            public string Text => Encoding.UTF8.GetString(Body);
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Queue<string>> _answers = new Dictionary<string, Queue<string>>();
        private readonly Dictionary<string, Queue<Action<HttpListenerRequest, HttpListenerResponse>>> _pages = new Dictionary<string, Queue<Action<HttpListenerRequest, HttpListenerResponse>>>();

        public List<Request> Requests { get; } = new List<Request>();

        /// <summary>
        /// The web service root, the way the settings hold it.
        /// </summary>
        public string BaseUrl { get; }

        public LocalServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseUrl = $"http://127.0.0.1:{port}/esws/";
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// Queues the inner XML of the soap:Body answered to action on file (e.g. "storage.asmx").
        /// </summary>
        public LocalServer On(string file, string action, string body)
        {
            Enqueue(_answers, file.ToLowerInvariant() + " " + action, body);
            return this;
        }

        /// <summary>
        /// Queues the handler of a page (e.g. "DownloadStorageFile.ashx").
        /// </summary>
        public LocalServer OnPage(string file, Action<HttpListenerRequest, HttpListenerResponse> handler)
        {
            Enqueue(_pages, file.ToLowerInvariant(), handler);
            return this;
        }

        private static void Enqueue<T>(Dictionary<string, Queue<T>> map, string key, T value)
        {
            lock (map)
            {
                if (!map.TryGetValue(key, out var queue))
                    map[key] = queue = new Queue<T>();
                queue.Enqueue(value);
            }
        }

        private static T Next<T>(Dictionary<string, Queue<T>> map, string key) where T : class
        {
            lock (map)
                return map.TryGetValue(key, out var queue) ? (queue.Count > 1 ? queue.Dequeue() : queue.Peek()) : null;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var request = context.Request;
                var response = context.Response;
                byte[] body;
                using (var data = new MemoryStream())
                {
                    request.InputStream.CopyTo(data);
                    body = data.ToArray();
                }
                var file = Path.GetFileName(request.Url.AbsolutePath).ToLowerInvariant();
                var action = (request.Headers["SOAPAction"] ?? "").Trim('"');
                action = action.Substring(action.LastIndexOf('/') + 1);
                lock (Requests)
                    Requests.Add(new Request { Path = request.Url.AbsolutePath, Action = action, Query = request.Url.Query, Body = body });

                try
                {
                    var page = Next(_pages, file);
                    var answer = page == null ? Next(_answers, file + " " + action) : null;
                    if (page != null)
                    {
                        page(request, response);
                    }
                    else if (answer != null)
                    {
                        var bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                            "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
                            "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
                            "<soap:Body>" + answer + "</soap:Body></soap:Envelope>");
                        response.StatusCode = 200;
                        response.ContentType = "text/xml; charset=utf-8";
                        response.ContentLength64 = bytes.Length;
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        response.StatusCode = 404;
                    }
                }
                finally
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// Answers with the bytes, or the part of them that the request's Range asks for.
        /// </summary>
        public static Action<HttpListenerRequest, HttpListenerResponse> Content(byte[] content)
        {
            return (request, response) =>
            {
                long from = 0, to = content.Length - 1;
                var range = request.Headers["Range"];
                if (range != null)
                {
                    var bounds = range.Substring(range.IndexOf('=') + 1).Split('-');
                    from = long.Parse(bounds[0]);
                    if (bounds[1].Length > 0)
                        to = long.Parse(bounds[1]);
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", $"bytes {from}-{to}/{content.Length}");
                }
                response.ContentLength64 = to - from + 1;
                response.OutputStream.Write(content, (int)from, (int)(to - from + 1));
            };
        }

        /// <summary>
        /// Answers with a bare HTTP status.
        /// </summary>
        public static Action<HttpListenerRequest, HttpListenerResponse> Status(int code)
        {
            return (request, response) =>
            {
                response.StatusCode = code;
                response.ContentLength64 = 0;
            };
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
