/*
 * Builds 1000 placeholder file items on a background task and replaces the main window state's
 * file list with them in one assignment, logging before the build, before the assignment and after
 * it.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Log;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.Commands.Main.Debug
{
    public class GenerateFilesCommand : WaitableViewModelCommand
    {
        private MainWindowState viewModel;
        public GenerateFilesCommand(IWaitableViewModel window) : base(window)
        {
            viewModel = window as MainWindowState;
        }

        public async override Task ExecuteAsync(object parameter)
        {
            await Task.Run(() =>
            {
                Logger.Debug($"Start");
                var files = new ObservableCollection<StorageItem>();
                for (int i = 0; i < 1000; i++)
                {
                    // The "00000" format zero-pads the one-based index, so names run from "File
                    // 00001.txt" to "File 01000.txt".
                    files.Add(new FileItem($"File {i + 1:00000}.txt"));
                }
                Logger.Debug($"Set VM");
                viewModel.FilesList = files;
                Logger.Debug($"Stop");
            });
        }
    }
}
