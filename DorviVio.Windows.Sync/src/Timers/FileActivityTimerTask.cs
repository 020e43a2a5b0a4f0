/*
 * A timer task that, each time its timer fires, queues a sync item for the task type passed as
 * parameter. When the timer does not restart itself, the task listens for the item's Finished
 * event and restarts the timer once the item is finished. The next wait therefore starts after the
 * queued work is done rather than when it was queued.
 */
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Sync.Interfaces;
using GalsaRio.Log;
using System;

namespace DorviVio.Windows.Sync.Timers
{
    public class FileActivityTimerTask : ITimerTask
    {
        protected ITimer _timer;
        protected IFileActivityHandler _fileActivityHandler;

        public FileActivityTimerTask(IFileActivityHandler fileActivityHandler, ITimer timer)
        {
            _fileActivityHandler = fileActivityHandler;
            _timer = timer;
        }

        /// <summary>
        /// Logs the timer's task type and parameter when the garbage collector finalizes this
        /// instance.
        /// </summary>
        ~FileActivityTimerTask()
        {
            Logger.Info("Finalizing FileActivityTimerTask: Parameter - {1}, TaskType - {0}", _timer.TaskType, _timer.TaskParameter);
        }

        /// <summary>
        /// Add new Sync task in the queue.
        /// </summary>
        /// <param name="parameter">This must be the Type of a file activity task.</param>
        public virtual void Process(object parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // Any parameter that is not a Type, such as a string, yields null here and is
            // rejected.
            var item = parameter as Type;
            if (item == default)
            {
                throw new ArgumentOutOfRangeException(parameter.GetType().Name + " must be of FileActivityTask type!");
            }

            var syncItem = new FileActivityTimerItem(item);
            // With no timer the comparison is null == false, which is false, so no handler is
            // attached.
            if (_timer?.IsAutoRestart == false)
            {
                syncItem.Finished += Item_Finished;
            }
            _fileActivityHandler.AddToQueue(syncItem);
        }

        protected virtual void Item_Finished(FileActivityItem item)
        {
            // Calls for an item that is not yet finished leave the handler attached; the first
            // finished call detaches it, so the timer restarts once per item.
            if (item.IsFinished)
            {
                item.Finished -= Item_Finished;
                if (_timer != null)
                {
                    _timer.Restart();
                }
            }
        }
    }
}
