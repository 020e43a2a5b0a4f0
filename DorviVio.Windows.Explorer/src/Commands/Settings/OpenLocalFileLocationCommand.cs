/*
 * Opens Windows Explorer with one file selected. Execute takes the logger's current log file when
 * the parameter is null, or else the parameter as a string path. If that file does not exist, it
 * shows a localized error through the injected view and stops; otherwise it starts explorer.exe
 * with a select argument.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.Settings
{
    /// <summary>
    /// Used to show a file within windows explorer, by default the log file.  This will select the file
    /// </summary>
    public class OpenLocalFileLocationCommand : ICommand
    {
        #region private members
        private IView view;
        #endregion

        public OpenLocalFileLocationCommand(IView view)
        {
            this.view = view;            
        }

        #region ICommand Members

        public event System.EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        [Log]
        public void Execute(object parameter)
        {
            string path;

            // A parameter that is not a string gives a null path, and File.Exists returns false
            // for null, so the error message is shown.
            if (parameter == null)
                path = GalsaRio.Log.Logger.LogFileName;
            else
                path = parameter as String;

            if (!File.Exists(path))
            {                 
                this.view.ShowMessageBox(LocaleStrings.Instance.ErrorShowingFileInExplorer);                    
                return;
            }                

            // The quotes keep paths with spaces intact, e.g. C:\My Logs\a.log becomes /select,
            // "C:\My Logs\a.log".
            var argument = "/select, \"" + path + "\"";
            Process.Start("explorer.exe", argument);
        }

       #endregion
    }
}
