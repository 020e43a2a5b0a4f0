// Stand-in for AlphaVSS (Alphaleonis.Win32.Vss, the .NET wrapper of Windows's Volume Shadow Copy
// Service; not served): the calls FileDeltaHelper makes. No snapshot is taken: the snapshot's
// device object is the live volume itself, so a file is read as it is now, not as it was frozen.
using System;
using System.Collections.Generic;

namespace Alphaleonis.Win32.Vss
{
    public sealed class VssFactoryProvider
    {
        public static VssFactoryProvider Default { get; } = new VssFactoryProvider();

        public IVssFactory GetVssFactory()
        {
            return new VssFactory();
        }

        private class VssFactory : IVssFactory
        {
            public IVssBackupComponents CreateVssBackupComponents()
            {
                return new VssBackupComponents();
            }
        }
    }

    public interface IVssFactory
    {
        IVssBackupComponents CreateVssBackupComponents();
    }

    public interface IVssBackupComponents : IDisposable
    {
        void InitializeForBackup(string bmxml);
        void SetContext(VssSnapshotContext context);
        Guid StartSnapshotSet();
        Guid AddToSnapshotSet(string volumeName, Guid providerId);
        void DoSnapshotSet();
        VssSnapshotProperties GetSnapshotProperties(Guid snapshotId);
        void DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete);
    }

    public enum VssSnapshotContext
    {
        FileShareBackup = 16,
    }

    public sealed class VssSnapshotProperties
    {
        internal VssSnapshotProperties(string snapshotDeviceObject)
        {
            SnapshotDeviceObject = snapshotDeviceObject;
        }

        public string SnapshotDeviceObject { get; }
    }

    internal class VssBackupComponents : IVssBackupComponents
    {
        private readonly Dictionary<Guid, string> volumes = new Dictionary<Guid, string>();

        public void InitializeForBackup(string bmxml) { }

        public void SetContext(VssSnapshotContext context) { }

        public Guid StartSnapshotSet()
        {
            return Guid.NewGuid();
        }

        public Guid AddToSnapshotSet(string volumeName, Guid providerId)
        {
            var snapshotId = Guid.NewGuid();
            volumes.Add(snapshotId, volumeName);
            return snapshotId;
        }

        public void DoSnapshotSet() { }

        public VssSnapshotProperties GetSnapshotProperties(Guid snapshotId)
        {
            return new VssSnapshotProperties(volumes[snapshotId]);
        }

        public void DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete)
        {
            volumes.Clear();
        }

        public void Dispose() { }
    }
}
