using System;
using System.Linq;
using System.Windows.Input;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.Windows;

namespace DorviVio.Windows.Explorer.Commands.CreateShare
{
    /// <summary>
    /// Shows the files a share is made of (the share window's files) in the share files window,
    /// owned by the view.
    /// </summary>
    public class ShowShareFilesCommand : ICommand
    {
        private readonly IView _view;

        public ShowShareFilesCommand(IView view)
        {
            _view = view;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var files = (parameter as CreateShareWindowState)?.Files?.ToList();
            if (files == null || files.Count == 0)
            {
                return;
            }

            var window = new ShareFilesWindow(files) { Owner = _view?.Window };
            window.ShowDialog();
        }
    }
}
