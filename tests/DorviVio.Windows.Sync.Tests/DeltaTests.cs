using System;
using System.IO;
using System.Linq;
using DorviVio.Windows.Sync.Delta.Helpers;
using Xunit;

namespace DorviVio.Windows.Sync.Tests
{
    public class DeltaTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Random random = new Random(11);

        public DeltaTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private byte[] Bytes(int count)
        {
            var bytes = new byte[count];
            random.NextBytes(bytes);
            return bytes;
        }

        private string Write(string name, byte[] content)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// Signature of the old file, delta of the new one, the new one rebuilt from the old one;
        /// returns the delta's length.
        /// </summary>
        private long RoundTrip(byte[] oldContent, byte[] newContent)
        {
            var oldPath = Write("old.bin", oldContent);
            var newPath = Write("new.bin", newContent);
            FileDeltaHelper.GenerateSignature(oldPath, oldPath + ".essig");
            FileDeltaHelper.GenerateDelta(newPath, oldPath + ".essig", newPath + ".esdelta");
            FileDeltaHelper.ApplyDelta(oldPath, newPath + ".esdelta", oldPath + ".estemp");

            Assert.Equal(newContent, File.ReadAllBytes(oldPath + ".estemp"));
            return new FileInfo(newPath + ".esdelta").Length;
        }

        [Fact]
        public void FileChangedByInsertionsDeletionsAndAppends_IsRebuiltExactly_FromTheBlocksItShares()
        {
            var oldContent = Bytes(200000);
            var newContent = Bytes(700)
                .Concat(oldContent.Take(50000))
                .Concat(Bytes(3000))
                .Concat(oldContent.Skip(50000).Take(60000))
                .Concat(oldContent.Skip(130000))
                .Concat(Bytes(5000))
                .ToArray();

            long deltaLength = RoundTrip(oldContent, newContent);

            // The unchanged blocks are copied from the old file, not sent again.
            Assert.True(deltaLength < 20000, "delta of " + deltaLength + " bytes");
        }

        [Fact]
        public void DeltaAppliedToAnotherOldFile_IsRefused()
        {
            var oldContent = Bytes(50000);
            RoundTrip(oldContent, oldContent.Concat(Bytes(100)).ToArray());
            oldContent[10000] ^= 0xFF;
            var otherOld = Write("other.bin", oldContent);

            Assert.Throws<InvalidDataException>(() =>
                FileDeltaHelper.ApplyDelta(otherOld, Path.Combine(dir, "new.bin.esdelta"), otherOld + ".estemp"));
        }
    }
}
