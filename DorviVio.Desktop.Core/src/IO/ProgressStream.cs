/*
 * Wraps another stream and exposes only a window of it, starting at partBegin and partLength bytes
 * long, raising ProgressChanged with the fraction of that window passed so far. Position, Length
 * and Seek results are relative to the window start, while the wrapped stream keeps absolute
 * positions. Reads and writes are cut off at the window end. Each read, write, seek, position set
 * or length change reports progress.
 */
using System;
using System.IO;

namespace DorviVio.Desktop.Core.IO
{
    public class ProgressStream : Stream
    {
        private Stream _originalStream;
        private long _partBegin;
        private long _partLength;

        public event Action<double> ProgressChanged;

        public override bool CanRead => _originalStream.CanRead;
        public override bool CanSeek => _originalStream.CanSeek;
        public override bool CanWrite => _originalStream.CanWrite;
        public override long Length => _partLength;

        public override long Position
        {
            get => _originalStream.Position - _partBegin;
            set
            {
                _originalStream.Position = value + _partBegin;
                UpdateProgress();
            }
        }

        public ProgressStream(Stream originalStream, long partBegin, long partLength)
        {
            _originalStream = originalStream;
            _partBegin = partBegin;
            _partLength = partLength;
            // Moves the wrapped stream to the window start. No handler can be attached yet, so
            // this progress report reaches no one.
            Seek(0, SeekOrigin.Begin);
        }

        private void UpdateProgress()
        {
            // Example: at relative position 50 in a window of length 200, the reported value is
            // 0.25.
            ProgressChanged?.Invoke((1.0f * Position) / _partLength);
        }

        public override void Flush()
        {
            _originalStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            long pos = Position;
            // Limits the request to what remains in the window. With length 100, position 90 and
            // count 32, only 10 bytes are requested. At or past the end nothing is read and 0 is
            // returned, which callers treat as end of stream.
            int readLength = (int)((pos + count) > _partLength ? (_partLength - pos) : count);
            int bytesRead = 0;
            if (readLength > 0)
            {
                bytesRead = _originalStream.Read(buffer, offset, readLength);
            }
            UpdateProgress();
            return bytesRead;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            // The offset is relative to the window, like Position, and so is the returned value.
            long seekResult;
            if (origin == SeekOrigin.Begin)
            {
                seekResult = _originalStream.Seek(offset + _partBegin, SeekOrigin.Begin) - _partBegin;
            }
            else if (origin == SeekOrigin.End)
            {
                // End is converted to an absolute offset from the window's end, not from the
                // wrapped stream's end.
                seekResult = _originalStream.Seek(offset + _partBegin + _partLength, SeekOrigin.Begin) - _partBegin;
            }
            else
            {
                // Current is passed through unchanged, because a relative move is the same in both
                // coordinate systems.
                seekResult = _originalStream.Seek(offset, origin) - _partBegin;
            }
            UpdateProgress();
            return seekResult;
        }

        public override void SetLength(long value)
        {
            _originalStream.SetLength(value);
            UpdateProgress();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            long pos = Position;
            // Uses the same clipping as Read, so bytes beyond the window end are dropped.
            int writeLength = (int)((pos + count) > _partLength ? (_partLength - pos) : count);
            if (writeLength > 0)
            {
                _originalStream.Write(buffer, offset, writeLength);
            }
            UpdateProgress();
        }
    }
}
