/*
 * Removes every clearable item from the file-activity list passed as the parameter; any other
 * parameter does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ClearTasksQueueCommand : WaitableViewModelCommand
    {
        private Dispatcher _dispatcher;

        public ClearTasksQueueCommand(IWaitableViewModel viewModel, Dispatcher dispatcher) : base(viewModel)
        {
            _dispatcher = dispatcher;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            var taskQueue = parameter as IList<FileActivityItem>;
            if (taskQueue == null) return;
            // The scan runs on a thread-pool task over a copy of the list, so removing from the
            // original does not break the enumeration. Each removal is sent synchronously through
            // the dispatcher, so the list is only changed on the dispatcher's thread.
            await Task.Run(() => taskQueue.ToList().ForEach(f =>
            {
                if (f.IsClearable)
                {
                    _dispatcher.Invoke(() => taskQueue.Remove(f));
                }
            }));
        }
    }
}
