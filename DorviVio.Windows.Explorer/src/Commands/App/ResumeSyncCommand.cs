/*
 * Command that resumes synchronization through the file activity handler and undoes
 * PauseSyncCommand. It can always execute and never raises CanExecuteChanged.
 */
using DorviVio.Windows.Sync.Interfaces;
using System;

namespace DorviVio.Windows.Explorer.Commands.App
{
    public class ResumeSyncCommand : System.Windows.Input.ICommand
    {
        IFileActivityHandler _fileActivityHandler;

        public ResumeSyncCommand(IFileActivityHandler fileActivityHandler)
        {
            _fileActivityHandler = fileActivityHandler;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            _fileActivityHandler.ResumeSync();
        }
    }
}
