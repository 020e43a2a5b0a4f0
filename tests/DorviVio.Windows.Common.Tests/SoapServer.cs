using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace DorviVio.Windows.Common.Tests
{
    /// <summary>
    /// A small SOAP 1.1 answerer on 127.0.0.1 (a free port): each "asmx-file action" pair gets
    /// the body queued for it (the last one is repeated), and every request is recorded. Any
    /// other request gets 404.
    /// </summary>
    public sealed class SoapServer : IDisposable
    {
        public class Request
        {
            public string Path;
            public string Action;
            public string Body;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Queue<string>> _answers = new Dictionary<string, Queue<string>>();

        public List<Request> Requests { get; } = new List<Request>();

        /// <summary>
        /// The web service root, the way the settings hold it.
        /// </summary>
        public string BaseUrl { get; }

        public SoapServer()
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
        /// Queues the inner XML of the soap:Body answered to action (e.g. "GetVersion") on file
        /// (e.g. "dorviviows.asmx").
        /// </summary>
        public SoapServer On(string file, string action, string body)
        {
            var key = file.ToLowerInvariant() + " " + action;
            if (!_answers.TryGetValue(key, out var queue))
                _answers[key] = queue = new Queue<string>();
            queue.Enqueue(body);
            return this;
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
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var file = Path.GetFileName(request.Url.AbsolutePath).ToLowerInvariant();
                var action = (request.Headers["SOAPAction"] ?? "").Trim('"');
                action = action.Substring(action.LastIndexOf('/') + 1);
                lock (Requests)
                    Requests.Add(new Request { Path = request.Url.AbsolutePath, Action = action, Body = body });

                string answer = null;
                lock (_answers)
                {
                    if (_answers.TryGetValue(file + " " + action, out var queue))
                        answer = queue.Count > 1 ? queue.Dequeue() : queue.Peek();
                }

                var response = context.Response;
                byte[] bytes = new byte[0];
                if (answer == null)
                {
                    response.StatusCode = 404;
                }
                else
                {
                    bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                        "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
                        "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
                        "<soap:Body>" + answer + "</soap:Body></soap:Envelope>");
                    response.StatusCode = 200;
                    response.ContentType = "text/xml; charset=utf-8";
                }
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
