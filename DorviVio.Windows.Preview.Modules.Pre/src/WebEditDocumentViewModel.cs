/*
 * Loads the preview's target by reading an HTML file and taking values from the first empty iframe
 * in it. The iframe's data-operation-guid attribute is parsed into OperationGuid, and its src
 * attribute, if it is an absolute http or https URL, is stored as DocumentUri. Loaded parses only
 * when HasDocumentUri is false and the file exists. Each failed step logs a debug message and
 * stops.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using GalsaRio.Log;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Preview.Modules.PreviewDocument
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class WebEditDocumentViewModel : PreviewDocumentViewModel
    {
        /// <summary>
        /// Looks the resource up on every read; the as-cast yields null when the key's value is not
        /// a string.
        /// </summary>
        private static string sWebEditString
        {
            get
            {
                return Application.Current.Resources["StringWebEdit"] as string;
            }
        }

        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        protected override string TitlePrefix => sWebEditString;

        /// <summary>
        /// Loaded sets this from the iframe's data-operation-guid attribute when that text parses
        /// as a GUID.
        /// </summary>
        public Guid? OperationGuid { get; set; }

        public WebEditDocumentViewModel(string filePath, string documentName) : base(filePath, documentName)
        {
        }

        public override void Loaded()
        {
            // If not loaded and file exists
            if (!HasDocumentUri && File.Exists(FilePath))
            {
                Logger.Debug($"File exists - {FilePath}");

                // Only an iframe whose closing tag follows after at most one whitespace character
                // matches. Group 1 keeps the attribute text with its leading whitespace, e.g.
                // `<iframe src="a"></iframe>` gives ` src="a"`.
                var iFrameRegexPattern = @"\<iframe(\s[^>]*)?\>\s?\<\/iframe\>";
                var fileContents = File.ReadAllText(FilePath);
                var iFrameMatch = Regex.Match(fileContents, iFrameRegexPattern);

                if (iFrameMatch.Success)
                {
                    var iFrameString = iFrameMatch.Groups[1].Value;

                    Logger.Debug($"Iframe regex match - {iFrameString}");

                    // The leading \s relies on that kept whitespace. Either quote style is
                    // accepted, and the value cannot contain a quote.
                    var srcPattern = @"\ssrc=['""]([^'""]+)['""]";
                    var srcMatch = Regex.Match(iFrameString, srcPattern);

                    var operationGuidPattern = @"\sdata-operation-guid=['""]([^'""]+)['""]";
                    var operationGuidMatch = Regex.Match(iFrameString, operationGuidPattern);

                    if (operationGuidMatch.Success && Guid.TryParse(operationGuidMatch.Groups[1].Value, out var operationGuid))
                    {
                        // An attribute that is not a GUID is handled like a missing one. OperationGuid
                        // is set before the src check, so it can hold a value while DocumentUri stays
                        // unset.
                        OperationGuid = operationGuid;

                        if (srcMatch.Success)
                        {
                            var srtValue = srcMatch.Groups[1].Value;

                            Logger.Debug($"Src regex match - {srcMatch}");

                            // Is src value is  url
                            var urlPattern = @"^https?://";
                    
                            if (Regex.IsMatch(srtValue, urlPattern) && Uri.TryCreate(srtValue, UriKind.Absolute, out var outUri))
                            {
                                DocumentUri = outUri;
                            }
                            else
                            {
                                Logger.Debug("Src value is NOT value Url !");
                            }
                        }
                        else
                        {
                            Logger.Debug("Src regex NOT match !");
                        }
                    }
                    else
                    {
                        Logger.Debug("Operation GUID regex NOT match !");
                    }
                }
                else
                {
                    Logger.Debug("Iframe regex NOT match !");
                }
            }
            else
            {
                // Also reached when a document URI is already set, even if the file exists.
                Logger.Debug($"File NOT exists - {FilePath} !");
            }
        }

    }
}
