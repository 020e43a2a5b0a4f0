using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.Player.Modules.MediaPlayer.Services;
using Xunit;

namespace DorviVio.Windows.Player.Tests
{
    /// <summary>
    /// What the media server hands a player for a streamed file, asked at the address the player
    /// window's view model builds (EndpointUri + the task's RelativePath), as the window registers
    /// and removes its streaming task.
    /// </summary>
    public class MediaServerTests : IDisposable
    {
        private readonly MediaServer _server = new MediaServer();
        private readonly HttpClient _client = new HttpClient();
        private readonly FileStreamingTask _task = new FileStreamingTask(@"Movies\clip.mp4", 1000);

        public void Dispose()
        {
            _server.RemoveStreamingTask(_task);
            _client.Dispose();
        }

        private Task<HttpResponseMessage> Get(string range = null, string relativePath = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(_server.EndpointUri + (relativePath ?? _task.RelativePath)));
            if (range != null)
            {
                request.Headers.TryAddWithoutValidation("Range", range);
            }
            return _client.SendAsync(request);
        }

        [Fact]
        public async Task PlayerGetsTheRangeItAsksFor()
        {
            _server.AddStreamingTask(_task);

            var response = await Get("bytes=100-199");

            Assert.Equal(HttpStatusCode.PartialContent, response.StatusCode);
            Assert.Equal("bytes 100-199/1000", response.Content.Headers.ContentRange.ToString());
            Assert.Contains("bytes", response.Headers.AcceptRanges);
            Assert.Equal(_task.Content.Skip(100).Take(100), await response.Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public async Task WithoutRangeTheWholeFileComesWithStatusOk()
        {
            _server.AddStreamingTask(_task);

            var response = await Get();

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Null(response.Content.Headers.ContentRange);
            Assert.Null(_task.Ranges.Single());
            Assert.Equal(_task.Content, await response.Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public async Task OnlyTheFirstOfSeveralRangesIsAsked()
        {
            _server.AddStreamingTask(_task);

            await Get("bytes=0-9,50-59");

            var asked = _task.Ranges.Single();
            Assert.Equal(0, asked.From);
            Assert.Equal(9, asked.To);
        }

        [Fact]
        public async Task BodyStopsAtTheLengthTheTaskReports()
        {
            _task.ReportedLength = 300;
            _server.AddStreamingTask(_task);

            var body = await (await Get()).Content.ReadAsByteArrayAsync();

            Assert.Equal(_task.Content.Take(300), body);
        }

        [Fact]
        public async Task PathOfNoRegisteredTaskIsNotFound()
        {
            _server.AddStreamingTask(_task);

            var response = await Get(relativePath: "Movies/other.mp4");

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            Assert.Empty(_task.Ranges);
        }

        [Fact]
        public async Task ServerStopsListeningWhenTheLastTaskIsRemoved()
        {
            _server.AddStreamingTask(_task);
            _server.RemoveStreamingTask(_task);

            await Assert.ThrowsAsync<HttpRequestException>(() => Get());
        }

        [Fact]
        public async Task PlayerClosedMidStreamEndsTheSendWithoutAnError()
        {
            var task = new FileStreamingTask(@"Movies\clip.mp4", 300 * 1024) { PauseAfterFirstPart = true };
            _server.AddStreamingTask(task);

            using (await _client.GetAsync(new Uri(_server.EndpointUri + task.RelativePath), HttpCompletionOption.ResponseHeadersRead))
            {
                Assert.True(task.Paused.Wait(TimeSpan.FromSeconds(10)));
                // The player window closes and removes its task while the rest is still to be sent.
                _server.RemoveStreamingTask(task);
                task.Resume.Set();

                Assert.Null(await task.Streamed.Task);
            }
        }

        /// <summary>
        /// A streamed file on this machine, answering as the program's preview tasks do: the asked
        /// range (or the whole file) as a stream, its length and the Content-Range of a range.
        /// </summary>
        private class FileStreamingTask : IStreamingFileTask
        {
            public FileStreamingTask(string relativePath, int size)
            {
                RelativePath = relativePath;
                Content = Enumerable.Range(0, size).Select(i => (byte)(i % 251)).ToArray();
            }

            public string RelativePath { get; }

            public byte[] Content { get; }

            public long? ReportedLength { get; set; }

            public List<RangeItemHeaderValue> Ranges { get; } = new List<RangeItemHeaderValue>();

            /// <summary>When set, the whole-file stream stops after its first part until Resume is set.</summary>
            public bool PauseAfterFirstPart { get; set; }

            public ManualResetEventSlim Paused { get; } = new ManualResetEventSlim();

            public ManualResetEventSlim Resume { get; } = new ManualResetEventSlim();

            /// <summary>What the server's send of the whole file threw back to the task, or null.</summary>
            public TaskCompletionSource<Exception> Streamed { get; } = new TaskCompletionSource<Exception>();

            public void StartStreaming(int conIndex, RangeItemHeaderValue rangeItem, StreamingHandler streamingHandler)
            {
                Ranges.Add(rangeItem);
                if (rangeItem == null)
                {
                    Stream stream = PauseAfterFirstPart ? new PausingStream(this) : new MemoryStream(Content);
                    try
                    {
                        streamingHandler(stream, ReportedLength ?? Content.Length, null);
                        Streamed.TrySetResult(null);
                    }
                    catch (Exception e)
                    {
                        Streamed.TrySetResult(e);
                    }
                    return;
                }
                long from = rangeItem.From ?? 0;
                long to = rangeItem.To ?? Content.Length - 1;
                var part = new MemoryStream(Content, (int)from, (int)(to - from + 1));
                streamingHandler(part, part.Length, $"bytes {from}-{to}/{Content.Length}");
            }
        }

        /// <summary>
        /// The file's content, read as a slow source reads it: the first read hands over a part,
        /// the next waits until the task is resumed.
        /// </summary>
        private class PausingStream : MemoryStream
        {
            private readonly FileStreamingTask _task;
            private bool _firstPartRead;

            public PausingStream(FileStreamingTask task) : base(task.Content)
            {
                _task = task;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (_firstPartRead)
                {
                    _task.Paused.Set();
                    _task.Resume.Wait();
                }
                _firstPartRead = true;
                return base.Read(buffer, offset, count);
            }
        }
    }
}
