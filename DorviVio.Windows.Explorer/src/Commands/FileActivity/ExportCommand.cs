/*
 * Exports the local file-sync history to a CSV file and then opens it. ExecuteAsync filters the
 * records by the parameter and offers a save dialog whose default name comes from that filter. It
 * turns every record into one CSV line, and ExportToExcelAsync writes a header plus those lines on
 * a worker thread before opening the result. An empty selection only shows a message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.LocalStore.Helpers;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Threading.Tasks;
using FileItem = DorviVio.Windows.LocalStore.FileSyncRecord;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using static DorviVio.Windows.Explorer.App;
using DorviVio.Windows.Explorer.Interfaces;

namespace DorviVio.Windows.Explorer.Commands.FileActivity
{
    public class ExportCommand : WaitableViewModelCommand
    {
        public ExportCommand(IWaitableViewModel viewModel) : base(viewModel)
        {

        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // A true or false parameter keeps only records whose IsSync matches; null or any
            // non-bool value exports the whole history.
            bool? isSync = parameter as bool?;

            var db = DbContextHelper.Instance.DownloadsDb;
            var items = isSync != null ? db.FileSyncHistory.Where(r => (r.IsSync == isSync)) : db.FileSyncHistory;

            if (items.Count() > 0)
            {
                // True gives Sync History, false gives My Activity, and no filter gives File
                // Activity. A minute-precision time stamp follows, so exports made within the same
                // minute share a default name.
                var fileName = isSync.HasValue ?
                    isSync == true ? "Sync History" : "My Activity"
                    : "File Activity";

                var dlg = new CommonSaveFileDialog();
                dlg.Title = "Export";
                dlg.DefaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dlg.ShowPlacesList = true;
                dlg.EnsurePathExists = true;
                dlg.DefaultFileName = $"{fileName} - {DateTime.Now:yyyy-MM-dd-HH-mm}.csv";
                dlg.DefaultExtension = ".csv";
                dlg.Filters.Add(new CommonFileDialogFilter("CSV UTF-8 (Comma delimited)", ".csv"));

                if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    var list = items.ToList().ConvertAll<string>(i => i.ToCsvString(","));
                    
                    await ExportToExcelAsync(list, dlg.FileName);
                }
            }
            else
            {
                View?.ShowMessageBox(LocaleStrings.Instance.StringErrorFileActivityNothingToExport);
            }
        }

        private async Task ExportToExcelAsync(List<string> list, string fileName)
        {
            // Set to null once it is closed inside the task, so the finally block only closes a
            // writer left open by a failed write.
            StreamWriter sw = null;
            try
            {
                await Task.Run(() =>
                {
                    sw = File.CreateText(fileName);
                    sw.WriteLine(FileActivityItem.GetCsvHeader(","));
                    list.ForEach((li) => { sw.WriteLine(li); });
                    sw.Close();
                    sw = null;
                });
                await Task.Delay(1000);
                // Opens the file with the program Windows associates with it; a failure here lands
                // in the same catch as a write error and is shown as a warning.
                Process.Start(fileName);
            }
            catch (Exception e)
            {
                View?.ShowMessageBox(e.Message, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                try { sw?.Close(); } catch { }
            }

        }
    }
    }
