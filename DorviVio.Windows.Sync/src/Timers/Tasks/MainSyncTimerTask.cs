/*
 * A timer task that queues its item only while the sync status provider reports no sync in
 * progress; otherwise the tick is dropped and nothing is queued.
 */
using DorviVio.Windows.Sync.Interfaces;

namespace DorviVio.Windows.Sync.Timers.Tasks
{
    public class MainSyncTimerTask : FileActivityTimerTask
    {
        private ISyncStatusProvider _syncStatusProvider;

        public MainSyncTimerTask(IFileActivityHandler fileActivityHandler, ISyncStatusProvider syncStatusProvider, ITimer timer) : base(fileActivityHandler, timer)
        {
            _syncStatusProvider = syncStatusProvider;
        }

        public override void Process(object parameter)
        {
            if (!_syncStatusProvider.IsSyncing)
            {
                base.Process(parameter);
            }
        }
    }
}
