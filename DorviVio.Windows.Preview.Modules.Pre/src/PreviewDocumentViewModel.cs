using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using PropertyChanged;
using DorviVio.Windows.Preview.Modules.PreviewDocument.Commands;
using GalsaRio.Log;
using System.IO;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class PreviewDocumentViewModel
    {
        /// <summary>
        /// Looked up in the application resources on every read; yields null when the resource is
        /// missing or is not a string.
        /// </summary>
        private static string sPreviewString => Application.Current.Resources["StringPreview"] as string;

        /// <summary>
        /// Read from the constructor, so a subclass override runs before that subclass's own
        /// constructor body.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification] protected virtual string TitlePrefix => sPreviewString;

        public string WindowTitle { get; }

        public string FilePath { get; }

        public Uri DocumentUri { get; protected set; }

        public bool HasDocumentUri => DocumentUri != null;

        public bool IsLoading { get; set; }

        public bool IsEnablePreviewThumbnail { get; set; }

        private ICommand _saveThumbnailCommand;

        public ICommand SaveThumbnailCommand
        {
            get => _saveThumbnailCommand;
            private set
            {
                _saveThumbnailCommand = value;
            }
        }

        public ICommand SaveHtmlCommand { get; private set; }

        public virtual void Loaded()
        {
            const string regx = @"^https?://";
            if (Regex.IsMatch(FilePath, regx) && Uri.TryCreate(FilePath, UriKind.Absolute, out var uri))
            {
                DocumentUri = uri;
            }
            else if (File.Exists(FilePath))
            {
                Logger.Debug($"File exists - {FilePath}");
                const string iframeRegx = @"\<iframe(\s[^>]*)?\>\s?\<\/iframe\>";
                var fileContent = File.ReadAllText(FilePath);
                var match = Regex.Match(fileContent, iframeRegx);
                if (match.Success)
                {
                    var iframe = match.Groups[1].Value;
                    Logger.Debug($"Iframe regex match - {iframe}");
                    // Needs whitespace before src, and the value ends at the first quote of either
                    // kind.
                    const string srcRegx = @"\ssrc=['""]([^'""]+)['""]";
                    var mSrc = Regex.Match(iframe, srcRegx);
                    if (mSrc.Success)
                    {
                        var url = mSrc.Groups[1].Value;
                        Logger.Debug($"Src regex match - {mSrc}");
                        // Relative src values fail the same http(s) rule, which leaves DocumentUri
                        // unchanged.
                        if (Regex.IsMatch(url, regx) && Uri.TryCreate(url, UriKind.Absolute, out uri))
                        {
                            DocumentUri = uri;
                        }
                        else Logger.Debug("Src value is NOT value Url !");
                    }
                    else Logger.Debug("Src regex NOT match !");
                }
                else Logger.Debug("Iframe regex NOT match !");
            }
            else Logger.Debug($"File NOT exists - {FilePath} !");
        }

        public PreviewDocumentViewModel(string filePath, string documentName)
        {
            FilePath = filePath;
            // An empty documentName falls back to the file name, so "C:\docs\a.html" gives "prefix
            // - a.html".
            WindowTitle = $"{TitlePrefix} - {(string.IsNullOrEmpty(documentName) ? System.IO.Path.GetFileName(path: this.FilePath) : documentName)}";
            this.SaveThumbnailCommand = new SaveThumbnailCommand(documentName);
            this.SaveHtmlCommand = new SaveHtmlCommand(documentName);
        }
    }
}
