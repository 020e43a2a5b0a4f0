using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using Microsoft.Win32;

namespace DorviVio.Windows.Explorer.Commands.CreateShare
{
    /// <summary>
    /// Writes the share window's recipients to a CSV file: the header, then name, e-mail and mobile
    /// of each recipient.
    /// </summary>
    public class ExportRecipientsCommand : ICommand
    {
        private readonly CreateShareWindowState _state;

        public ExportRecipientsCommand(CreateShareWindowState state)
        {
            _state = state;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var dialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv", DefaultExt = ".csv", FileName = "Recipients.csv" };
            if (dialog.ShowDialog(_state.View?.Window) != true)
            {
                return;
            }

            var lines = new[] { UserItem.GetCsvHeader() }.Concat(_state.Recipients.Select(r => r.User.ToCsvString()));
            File.WriteAllLines(dialog.FileName, lines);
        }
    }
}
