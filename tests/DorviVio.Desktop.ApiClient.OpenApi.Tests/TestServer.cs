using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.OpenApi.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 (a free port) that answers from a table of
    /// "METHOD path" entries, in order, and records what it was sent.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        public class Request
        {
            public string Method;
            public string Path;
            public string Query;
            public string Authorization;
            public string Body;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Queue<Tuple<int, string>>> _answers = new Dictionary<string, Queue<Tuple<int, string>>>();

        public List<Request> Requests { get; } = new List<Request>();

        public string BaseUrl { get; }

        public TestServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseUrl = $"http://127.0.0.1:{port}/v13/esws/";
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>Queues an answer; the last one queued for a request is repeated.</summary>
        public TestServer On(string method, string path, int status, string json)
        {
            var key = method + " /v13/esws/" + path;
            if (!_answers.TryGetValue(key, out var queue))
                _answers[key] = queue = new Queue<Tuple<int, string>>();
            queue.Enqueue(Tuple.Create(status, json));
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
                catch (System.Exception)
                {
                    return;
                }

                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                // The raw path up to a query or a fragment (Mono's client sends one, a server drops
                // it): Mono's HttpListener builds Url from the unescaped path, where an escaped '#'
                // or '?' would end it.
                var path = Uri.UnescapeDataString(request.RawUrl.Split('?', '#')[0]);
                lock (Requests)
                    Requests.Add(new Request { Method = request.HttpMethod, Path = path, Query = request.Url.Query, Authorization = request.Headers["Authorization"], Body = body });

                var answer = Tuple.Create(404, "");
                if (_answers.TryGetValue(request.HttpMethod + " " + path, out var queue))
                    answer = queue.Count > 1 ? queue.Dequeue() : queue.Peek();

                var bytes = Encoding.UTF8.GetBytes(answer.Item2);
                context.Response.StatusCode = answer.Item1;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
