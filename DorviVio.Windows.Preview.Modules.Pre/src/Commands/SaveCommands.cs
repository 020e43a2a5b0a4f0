/*
 * Two WPF commands save what a preview window shows: one writes the page's current HTML to a file,
 * and the other renders a control to a PNG. Each is built with a document name, which both use in
 * the suggested file name and in the dialog title. Both show a SaveFileDialog and write only when
 * it returns true; otherwise they log the cancel. The HTML command gets its markup from the
 * window's BrowserHelper, so it needs that helper to be created and ready. The thumbnail command
 * works from any Control passed as the parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Input;
using System.IO;
using GalsaRio.Log;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument.Commands
{
    public class SaveHtmlCommand : ICommand
    {
        #region Fields
        /// <summary>
        /// Used only to build the default file name and the dialog title.
        /// </summary>
        private string documentName;

        #endregion Fields

        #region Construction
        public SaveHtmlCommand(string documentName)
        {
            this.documentName = documentName;
        }

        #endregion Construction

        #region ICommand Members
        /// <summary>
        /// Never raised; CanExecute is constant, so a bound control always stays enabled.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// async void command. Exceptions after the await, such as a write failure, are not
        /// caught here. Nothing happens when the window has no BrowserHelper.
        /// </summary>
        public async void Execute(object parameter)
        {
            if (!(parameter is PreviewDocumentWindow window)) return;

            if (window.BrowserHelper == null) return;
            // The text is whatever the active helper returns: with the Edge helper it is a
            // JSON-encoded script result, and with the system browser it is the root element's
            // inner HTML.
            var htmlText = await window.BrowserHelper.GetHtmlContent();
            Logger.Debug("Preview Html: \n" + htmlText);

            // Create SaveFileDialog 
            SaveFileDialog dlg = new SaveFileDialog();

            // Configure save file dialog box 
            dlg.AddExtension = true;
            dlg.CheckPathExists = true;
            dlg.DefaultExt = ".html";
            // Gives the name, then " - Preview - ", then the local time as
            // year-month-day-hour-minute-second with a 24-hour clock, so 2:05:09 PM ends in
            // -14-05-09; AddExtension with DefaultExt then appends .html.
            dlg.FileName = $"{documentName} - Preview - {DateTime.Now:yyyy-MM-dd-HH-mm-ss}";
            dlg.Filter = ".html|HTML";
            dlg.FilterIndex = 0;
            // Personal is the user's Documents folder.
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The dialog asks before an existing file is chosen; WriteAllText below then replaces
            // it.
            dlg.OverwritePrompt = true;
            dlg.Title = "Save Preview HTML for " + documentName + " Preview";

            // Show save file dialog box 
            bool? result = dlg.ShowDialog();

            // Process save file dialog box results 
            if (result == true)
            {
                Logger.Debug("FileName - " + dlg.FileName);
                // WriteAllText replaces any existing content and by default writes UTF-8 without a
                // byte-order mark.
                File.WriteAllText(dlg.FileName, htmlText);
            }
            else
            {
                Logger.Debug("User cancelled dialog!");
            }
        }
        #endregion
    }

    public class SaveThumbnailCommand : ICommand
    {
        #region Fields
        private string documentName;

        #endregion Fields

        #region Construction
        public SaveThumbnailCommand(string documentName)
        {
            this.documentName = documentName;
        }

        #endregion Construction

        #region ICommand Members
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Logger.Debug($"parameter - {parameter}");

            // Any parameter that is not a Control makes the command return with no effect.
            if (!(parameter is Control ctl)) return;

            Logger.Debug($"ActualWidth - {ctl.ActualWidth}, ActualHeight - {ctl.ActualHeight}");
            // ActualWidth and ActualHeight are truncated to whole pixels at 96 DPI, so a 300.7 by
            // 200.2 control gives a 300 by 200 bitmap; the control must already be laid out with a
            // positive size.
            var thumbnailImage = new RenderTargetBitmap((int)ctl.ActualWidth, (int)ctl.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            // Rendering happens before the dialog opens, so the image shows the control as it was
            // when the command ran.
            thumbnailImage.Render(ctl);
            
            // Create SaveFileDialog 
            SaveFileDialog dlg = new SaveFileDialog();

            // Configure save file dialog box 
            dlg.AddExtension = true;
            dlg.CheckPathExists = true;
            dlg.DefaultExt = ".png";
            dlg.FileName = $"{documentName} - Preview - {DateTime.Now:yyyy-MM-dd-HH-mm-ss}";
            dlg.Filter = ".png|PNG images";
            dlg.FilterIndex = 0;
            // The PNG dialog starts in the user's Pictures folder, while the HTML one starts in
            // Documents.
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            dlg.OverwritePrompt = true;
            dlg.Title = "Save Thumbnail for " + documentName + " Preview";

            // Show save file dialog box 
            bool? result = dlg.ShowDialog();

            // Process save file dialog box results 
            if (result == true)
            {
                Logger.Debug("FileName - " + dlg.FileName);
                // File.Create truncates an existing file, and the using block closes the stream
                // even if encoding throws.
                using (var fileStream = File.Create(dlg.FileName))
                {
                    PngBitmapEncoder pngImage = new PngBitmapEncoder();
                    // The encoder gets a single frame built from the rendered bitmap.
                    pngImage.Frames.Add(BitmapFrame.Create(thumbnailImage));
                    pngImage.Save(fileStream);
                }
            }
            else
            {
                Logger.Debug("User cancelled dialog!");
            }
        }
        #endregion
    }
}
