using DorviVio.Windows.Explorer.Commands;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Settings;
using NLog.Fluent;
using DorviVio.Windows.Sync.Helpers;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.View;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    /// <summary>
    /// Command for adding items to sync, bound to a waitable view model through the base class.
    /// </summary>
    public class AddToSyncCommand : WaitableViewModelCommand
    {
        private Dispatcher _dispatcher;
        private IFileActivityHandler _fileActivityHandler;

        /// <summary>
        /// When true, the confirmation prompt is meant to be skipped.
        /// </summary>
        public bool IsSkipPrompt { get; set; }

        public AddToSyncCommand(Dispatcher dispatcher, IFileActivityHandler fileActivityHandler, IWaitableViewModel window) : base(window)
        {            
            _fileActivityHandler = fileActivityHandler;
            _dispatcher = dispatcher;
        }
    }
}
