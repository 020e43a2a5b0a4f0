/*
 * Groups several file-activity tasks under one item and does no work of its own in Process. Item
 * and CancellationToken forward to CurrentTask whenever one is set and fall back to the base
 * values otherwise. Subtasks wraps the given list read-only without copying it, so later changes
 * to that list show through. A null list throws ArgumentNullException.
 */
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace DorviVio.Windows.Explorer.Tasks
{
    public class CompositeTask : FileActivityTask
    {
        public ReadOnlyCollection<FileActivityTask> Subtasks { get; set; }
        /// <summary>
        /// Forwarding means callers observe the running subtask's token rather than the composite's
        /// own.
        /// </summary>
        public override CancellationToken CancellationToken => CurrentTask?.CancellationToken ?? base.CancellationToken;
        protected FileActivityTask CurrentTask { get; set; }

        /// <summary>
        /// While a subtask runs, Item returns that subtask's item, not the one passed to the
        /// constructor.
        /// </summary>
        public override FileActivityItem Item => CurrentTask?.Item ?? base.Item;

        public CompositeTask(FileActivityItem item, IList<FileActivityTask> subtasks) : base(item)
        {
            if (subtasks != null)
            {
                Subtasks = new ReadOnlyCollection<FileActivityTask>(subtasks);
            }
            else
            {
                throw new ArgumentNullException(nameof(subtasks));
            }
        }

        protected override void Process()
        {
            // the process will be done in subtasks
        }
    }
}
