using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Alphaleonis.Win32.Vss;
using GalsaRio.Log;

namespace DorviVio.Windows.Sync.Delta.Helpers
{
    /// <summary>
    /// Block-level delta of files, in the manner of rsync. A signature describes the blocks of an
    /// old file: each block gets a rolling weak checksum and an MD5. The delta of a new file against
    /// that signature is a list of commands: copy a range of the old file, or insert literal bytes.
    /// Applying the delta to the old file rebuilds the new file exactly.
    /// <para>
    /// Signature file: "ESSIG", version byte, block size (Int32), old file length (Int64), then per
    /// block its weak checksum (UInt32) and MD5 (16 bytes); the last block may be shorter.
    /// Delta file: "ESDLT", version byte, new file length (Int64), MD5 of the new file (16 bytes),
    /// then commands: COPY (1, offset Int64, length Int64) or DATA (2, length Int32, bytes).
    /// All numbers little-endian.
    /// </para>
    /// </summary>
    public static class FileDeltaHelper
    {
        public const int DefaultBlockSize = 2048;

        private const byte FormatVersion = 1;
        private const byte CommandCopy = 1;
        private const byte CommandData = 2;
        private const int HashLength = 16;
        private const int MaxLiteralLength = 1024 * 1024;
        private const int BufferLength = 1024 * 1024;
        private static readonly byte[] SignatureMagic = Encoding.ASCII.GetBytes("ESSIG");
        private static readonly byte[] DeltaMagic = Encoding.ASCII.GetBytes("ESDLT");

        /// <summary>
        /// Writes the signature of the file's blocks to signaturePath (overwritten).
        /// </summary>
        public static void GenerateSignature(string filePath, string signaturePath)
        {
            Logger.Debug("Generating signature: {0} -> {1}", filePath, signaturePath);
            using (var input = OpenRead(filePath))
            using (var output = new BinaryWriter(new FileStream(signaturePath, FileMode.Create, FileAccess.Write, FileShare.None)))
            using (var md5 = MD5.Create())
            {
                output.Write(SignatureMagic);
                output.Write(FormatVersion);
                output.Write(DefaultBlockSize);
                output.Write(input.Length);

                var block = new byte[DefaultBlockSize];
                int read;
                while ((read = ReadFull(input, block, 0, block.Length)) > 0)
                {
                    output.Write(WeakChecksum(block, 0, read));
                    output.Write(md5.ComputeHash(block, 0, read));
                }
            }
        }

        /// <summary>
        /// Writes the delta of newFilePath against the signature of the old file to deltaPath.
        /// </summary>
        public static void GenerateDelta(string newFilePath, string signaturePath, string deltaPath)
        {
            Logger.Debug("Generating delta: {0} + {1} -> {2}", newFilePath, signaturePath, deltaPath);
            using (var input = OpenRead(newFilePath))
            {
                WriteDelta(input, signaturePath, deltaPath);
            }
        }

        /// <summary>
        /// As <see cref="GenerateDelta"/>, but reads the file from a Volume Shadow Copy snapshot of
        /// its volume, so a file that another program holds open for writing can still be read as
        /// it stood when the snapshot was taken. Needs the rights of a backup operator (the
        /// service runs with them).
        /// </summary>
        public static void GenerateDeltaWithShadowCopy(string filePath, string signaturePath, string deltaPath)
        {
            Logger.Debug("Generating delta with shadow copy: {0} + {1} -> {2}", filePath, signaturePath, deltaPath);
            var fullPath = Path.GetFullPath(filePath);
            var volume = Path.GetPathRoot(fullPath);

            IVssFactory vss = VssFactoryProvider.Default.GetVssFactory();
            using (IVssBackupComponents backup = vss.CreateVssBackupComponents())
            {
                backup.InitializeForBackup(null);
                backup.SetContext(VssSnapshotContext.FileShareBackup);
                Guid snapshotSetId = backup.StartSnapshotSet();
                Guid snapshotId = backup.AddToSnapshotSet(volume, Guid.Empty);
                backup.DoSnapshotSet();
                try
                {
                    var snapshotRoot = backup.GetSnapshotProperties(snapshotId).SnapshotDeviceObject;
                    var snapshotPath = Path.Combine(snapshotRoot, fullPath.Substring(volume.Length));
                    using (var input = OpenRead(snapshotPath))
                    {
                        WriteDelta(input, signaturePath, deltaPath);
                    }
                }
                finally
                {
                    backup.DeleteSnapshotSet(snapshotSetId, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the new file at outputPath from the old file at basePath and the delta.
        /// Throws InvalidDataException when the result is not the file the delta was made from
        /// (e.g. the delta was made against another version of the old file).
        /// </summary>
        public static void ApplyDelta(string basePath, string deltaPath, string outputPath)
        {
            Logger.Debug("Applying delta: {0} + {1} -> {2}", basePath, deltaPath, outputPath);
            using (var baseStream = OpenRead(basePath))
            using (var delta = new BinaryReader(new FileStream(deltaPath, FileMode.Open, FileAccess.Read, FileShare.Read)))
            using (var output = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.None))
            using (var md5 = MD5.Create())
            {
                ReadMagic(delta, DeltaMagic, "delta");
                long expectedLength = delta.ReadInt64();
                byte[] expectedHash = delta.ReadBytes(HashLength);

                var buffer = new byte[BufferLength];
                long written = 0;
                while (delta.BaseStream.Position < delta.BaseStream.Length)
                {
                    byte command = delta.ReadByte();
                    if (command == CommandCopy)
                    {
                        long offset = delta.ReadInt64();
                        long length = delta.ReadInt64();
                        if (offset < 0 || length < 0 || offset + length > baseStream.Length)
                        {
                            throw new InvalidDataException("Delta copies a range outside the base file.");
                        }
                        baseStream.Seek(offset, SeekOrigin.Begin);
                        written += CopyBytes(baseStream, output, md5, buffer, length);
                    }
                    else if (command == CommandData)
                    {
                        int length = delta.ReadInt32();
                        written += CopyBytes(delta.BaseStream, output, md5, buffer, length);
                    }
                    else
                    {
                        throw new InvalidDataException("Unknown delta command " + command + ".");
                    }
                }
                md5.TransformFinalBlock(buffer, 0, 0);

                if (written != expectedLength || !md5.Hash.SequenceEqual(expectedHash))
                {
                    throw new InvalidDataException("The rebuilt file does not match the delta: wrong base file?");
                }
            }
        }

        private class BlockSignature
        {
            public long Offset;
            public int Length;
            public byte[] Hash;
        }

        private static void WriteDelta(Stream input, string signaturePath, string deltaPath)
        {
            int blockSize;
            BlockSignature lastBlock;
            var blocks = ReadSignature(signaturePath, out blockSize, out lastBlock);

            using (var output = new BinaryWriter(new FileStream(deltaPath, FileMode.Create, FileAccess.Write, FileShare.None)))
            using (var md5 = MD5.Create())
            using (var fileMd5 = MD5.Create())
            {
                output.Write(DeltaMagic);
                output.Write(FormatVersion);
                output.Write(input.Length);
                // The hash of the whole new file is only known at the end; its place is kept here.
                long hashPosition = output.BaseStream.Position;
                output.Write(new byte[HashLength]);

                var writer = new DeltaWriter(output);
                var buffer = new byte[Math.Max(BufferLength, blockSize * 2)];
                int start = 0, end = 0;
                bool eof = false;
                uint a = 0, b = 0;
                bool haveChecksum = false;

                while (true)
                {
                    if (end - start < blockSize && !eof)
                    {
                        // Moves the unread tail to the front and fills the buffer up again; the
                        // bytes are hashed for the whole-file MD5 as they come in.
                        Buffer.BlockCopy(buffer, start, buffer, 0, end - start);
                        end -= start;
                        start = 0;
                        int read = ReadFull(input, buffer, end, buffer.Length - end);
                        fileMd5.TransformBlock(buffer, end, read, null, 0);
                        end += read;
                        eof = end < buffer.Length;
                        continue;
                    }
                    if (end - start < blockSize)
                    {
                        break;
                    }
                    if (!haveChecksum)
                    {
                        Checksum(buffer, start, blockSize, out a, out b);
                        haveChecksum = true;
                    }

                    List<BlockSignature> candidates;
                    if (blocks.TryGetValue(Combine(a, b), out candidates))
                    {
                        var match = FindMatch(candidates, md5.ComputeHash(buffer, start, blockSize), blockSize, writer.NextCopyOffset);
                        if (match != null)
                        {
                            writer.Copy(match.Offset, match.Length);
                            start += blockSize;
                            haveChecksum = false;
                            continue;
                        }
                    }

                    // No block starts here: the first byte becomes literal data and the window
                    // rolls on by one byte.
                    byte outgoing = buffer[start];
                    writer.Literal(outgoing);
                    start++;
                    if (end - start >= blockSize)
                    {
                        unchecked
                        {
                            a = a - outgoing + buffer[start + blockSize - 1];
                            b = b - (uint)blockSize * outgoing + a;
                        }
                    }
                    else
                    {
                        haveChecksum = false;
                    }
                }

                // The tail, shorter than a block, can only match the old file's short last block.
                int tail = end - start;
                if (tail > 0)
                {
                    if (lastBlock != null && lastBlock.Length == tail
                        && blocks.ContainsKey(WeakChecksum(buffer, start, tail))
                        && md5.ComputeHash(buffer, start, tail).SequenceEqual(lastBlock.Hash))
                    {
                        writer.Copy(lastBlock.Offset, lastBlock.Length);
                    }
                    else
                    {
                        for (int i = start; i < end; i++)
                        {
                            writer.Literal(buffer[i]);
                        }
                    }
                }
                writer.Flush();

                fileMd5.TransformFinalBlock(buffer, 0, 0);
                output.Seek((int)hashPosition, SeekOrigin.Begin);
                output.Write(fileMd5.Hash);
            }
        }

        /// <summary>
        /// Writes the delta commands; adjacent copies are joined into one, literal bytes are
        /// gathered into DATA commands of at most <see cref="MaxLiteralLength"/> bytes.
        /// </summary>
        private class DeltaWriter
        {
            private readonly BinaryWriter output;
            private readonly MemoryStream literal = new MemoryStream();
            private long copyOffset = -1;
            private long copyLength;

            public DeltaWriter(BinaryWriter output)
            {
                this.output = output;
            }

            public long NextCopyOffset => copyOffset < 0 ? -1 : copyOffset + copyLength;

            public void Copy(long offset, long length)
            {
                FlushLiteral();
                if (copyOffset >= 0 && copyOffset + copyLength == offset)
                {
                    copyLength += length;
                    return;
                }
                FlushCopy();
                copyOffset = offset;
                copyLength = length;
            }

            public void Literal(byte value)
            {
                FlushCopy();
                literal.WriteByte(value);
                if (literal.Length >= MaxLiteralLength)
                {
                    FlushLiteral();
                }
            }

            public void Flush()
            {
                FlushCopy();
                FlushLiteral();
            }

            private void FlushCopy()
            {
                if (copyOffset >= 0)
                {
                    output.Write(CommandCopy);
                    output.Write(copyOffset);
                    output.Write(copyLength);
                    copyOffset = -1;
                    copyLength = 0;
                }
            }

            private void FlushLiteral()
            {
                if (literal.Length > 0)
                {
                    output.Write(CommandData);
                    output.Write((int)literal.Length);
                    output.Write(literal.GetBuffer(), 0, (int)literal.Length);
                    literal.SetLength(0);
                }
            }
        }

        /// <summary>
        /// Blocks of the signature by weak checksum. The short last block is returned apart as
        /// well, since only the tail of the new file is compared with it.
        /// </summary>
        private static Dictionary<uint, List<BlockSignature>> ReadSignature(string signaturePath, out int blockSize, out BlockSignature lastBlock)
        {
            var blocks = new Dictionary<uint, List<BlockSignature>>();
            lastBlock = null;
            using (var reader = new BinaryReader(new FileStream(signaturePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                ReadMagic(reader, SignatureMagic, "signature");
                blockSize = reader.ReadInt32();
                long fileLength = reader.ReadInt64();
                if (blockSize <= 0 || fileLength < 0)
                {
                    throw new InvalidDataException("Invalid signature header.");
                }

                for (long offset = 0; offset < fileLength; offset += blockSize)
                {
                    uint weak = reader.ReadUInt32();
                    var block = new BlockSignature
                    {
                        Offset = offset,
                        Length = (int)Math.Min(blockSize, fileLength - offset),
                        Hash = reader.ReadBytes(HashLength)
                    };
                    if (block.Hash.Length != HashLength)
                    {
                        throw new InvalidDataException("The signature is cut short.");
                    }

                    List<BlockSignature> list;
                    if (!blocks.TryGetValue(weak, out list))
                    {
                        list = new List<BlockSignature>();
                        blocks.Add(weak, list);
                    }
                    list.Add(block);
                    if (block.Length < blockSize)
                    {
                        lastBlock = block;
                    }
                }
            }
            return blocks;
        }

        /// <summary>
        /// A full-size block with this MD5; the block right after the previous copy is preferred,
        /// so that runs of unchanged blocks join into one copy.
        /// </summary>
        private static BlockSignature FindMatch(List<BlockSignature> candidates, byte[] hash, int length, long preferredOffset)
        {
            BlockSignature match = null;
            foreach (var candidate in candidates)
            {
                if (candidate.Length == length && candidate.Hash.SequenceEqual(hash))
                {
                    if (candidate.Offset == preferredOffset)
                    {
                        return candidate;
                    }
                    match = match ?? candidate;
                }
            }
            return match;
        }

        private static void ReadMagic(BinaryReader reader, byte[] magic, string kind)
        {
            if (!reader.ReadBytes(magic.Length).SequenceEqual(magic) || reader.ReadByte() != FormatVersion)
            {
                throw new InvalidDataException("Not a " + kind + " file of a known version.");
            }
        }

        /// <summary>
        /// Rolling checksum of rsync: a is the sum of the bytes, b the sum of each byte times its
        /// distance from the end of the window; both wrap, and their low halves make the checksum.
        /// </summary>
        private static void Checksum(byte[] data, int offset, int count, out uint a, out uint b)
        {
            a = 0;
            b = 0;
            unchecked
            {
                for (int i = 0; i < count; i++)
                {
                    a += data[offset + i];
                    b += (uint)(count - i) * data[offset + i];
                }
            }
        }

        private static uint Combine(uint a, uint b)
        {
            return (a & 0xffff) | (b << 16);
        }

        private static uint WeakChecksum(byte[] data, int offset, int count)
        {
            uint a, b;
            Checksum(data, offset, count, out a, out b);
            return Combine(a, b);
        }

        /// <summary>
        /// Opens a file for reading while others may go on writing, renaming or deleting it.
        /// </summary>
        private static FileStream OpenRead(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }

        private static int ReadFull(Stream stream, byte[] buffer, int offset, int count)
        {
            int total = 0;
            int read;
            while (total < count && (read = stream.Read(buffer, offset + total, count - total)) > 0)
            {
                total += read;
            }
            return total;
        }

        private static long CopyBytes(Stream source, Stream destination, HashAlgorithm hash, byte[] buffer, long count)
        {
            long left = count;
            while (left > 0)
            {
                int read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                if (read <= 0)
                {
                    throw new InvalidDataException("The delta or the base file is cut short.");
                }
                destination.Write(buffer, 0, read);
                hash.TransformBlock(buffer, 0, read, null, 0);
                left -= read;
            }
            return count;
        }
    }
}
