/*
 * Lets a task stream a byte range of a file over an indexed connection, handing the stream, its
 * length and a Content-Range header string to a callback.
 */
using System;
using System.Net.Http.Headers;

namespace DorviVio.Windows.FileActivity.Interfaces
{
    public delegate void StreamingHandler(System.IO.Stream inStream, long contentLength, String contentRangeHeader);

    public interface IStreamingFileTask
    {
        String RelativePath { get; }

        void StartStreaming(int conIndex, RangeItemHeaderValue rangeItem, StreamingHandler streamingHandler);
    }
}
