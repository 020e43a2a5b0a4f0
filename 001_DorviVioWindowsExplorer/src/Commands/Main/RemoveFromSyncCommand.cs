using System.Windows.Threading;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Sync.Interfaces;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Command that removes items from sync; it keeps the dispatcher for running work on the UI
    /// thread.
    /// </summary>
    public class RemoveFromSyncCommand : WaitableViewModelCommand
    {
        private readonly Dispatcher _dispatcher;
        private readonly IFileActivityHandler _fileActivityHandler;

        public RemoveFromSyncCommand(Dispatcher dispatcher, IFileActivityHandler fileActivityHandler, IWaitableViewModel window)
            : base(window)
        {
            _fileActivityHandler = fileActivityHandler;
            _dispatcher = dispatcher;
        }
    }
}
