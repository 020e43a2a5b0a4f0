/*
 * Base for commands that need the files view model on top of the waiting behaviour of
 * WaitableViewModelCommand; it keeps that view model in FilesWindow.
 */
using System;
using DorviVio.Windows.Explorer.Interfaces;

namespace DorviVio.Windows.Explorer.Commands
{
    public abstract class WaitableFilesViewModelCommand : WaitableViewModelCommand
    {
        protected IWaitableFilesViewModel FilesWindow { get; private set; }

        /// <summary>
        /// This overload throws NotSupportedException, so subclasses must pass an
        /// IWaitableFilesViewModel.
        /// </summary>
        public WaitableFilesViewModelCommand(IWaitableViewModel filesWindow) : base(filesWindow)
        {
            throw new NotSupportedException();
        }

        public WaitableFilesViewModelCommand(IWaitableFilesViewModel filesWindow) : base(filesWindow)
        {
            this.FilesWindow = filesWindow;
        }
    }
}
