/*
 * Command that pauses synchronization through the file activity handler by calling PauseSync with
 * false. It can always execute and never raises CanExecuteChanged.
 */
using DorviVio.Windows.Sync.Interfaces;
using System;

namespace DorviVio.Windows.Explorer.Commands.App
{
    public class PauseSyncCommand : System.Windows.Input.ICommand
    {
        IFileActivityHandler _fileActivityHandler;

        public PauseSyncCommand(IFileActivityHandler fileActivityHandler)
        {
            _fileActivityHandler = fileActivityHandler;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            _fileActivityHandler.PauseSync(false);
        }
    }
}
