/*
 * Record for one part of a download: its URL, Start, Length and CurrentLength values and its
 * Index, plus a settable success flag and error message.
 */
using System;

namespace DorviVio.Windows.FileActivity.Tasks.Models
{
    public class DownloadFilePart
    {
        public long Start { get; set; }

        public long Length { get; set; }

        public long CurrentLength { get; set; }

        public string Url { get; set; }

        public int Index { get; set; }

        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public DownloadFilePart(string url, long start, long length, long currentLength, int idx = 0) 
        {            
            Url = url;
            Start = start;
            Length = length;
            Index = idx;
            CurrentLength = currentLength;
        }
    }
}
