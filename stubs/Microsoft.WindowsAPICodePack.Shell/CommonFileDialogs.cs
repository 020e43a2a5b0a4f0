// Stand-in for Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell; not served): the common
// file dialogs with the members the code sets and reads. No dialog is shown: ShowDialog answers Cancel.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok = 1,
        Cancel = 2
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
        }
    }

    public class CommonFileDialogFilterCollection : Collection<CommonFileDialogFilter>
    {
    }

    public abstract class CommonFileDialog : IDisposable
    {
        private readonly List<string> fileNames = new List<string>();

        protected CommonFileDialog()
        {
        }

        protected CommonFileDialog(string title)
        {
            Title = title;
        }

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string DefaultDirectory { get; set; }

        public string DefaultFileName { get; set; }

        public string DefaultExtension { get; set; }

        public bool ShowPlacesList { get; set; }

        public bool EnsurePathExists { get; set; }

        public bool EnsureFileExists { get; set; }

        public bool AllowNonFileSystemItems { get; set; }

        public CommonFileDialogFilterCollection Filters { get; } = new CommonFileDialogFilterCollection();

        /// <summary>The chosen file; like the real dialog, it throws when nothing was chosen.</summary>
        public string FileName
        {
            get
            {
                if (fileNames.Count == 0)
                {
                    throw new InvalidOperationException("No file was chosen.");
                }

                return fileNames[0];
            }
        }

        protected IEnumerable<string> FileNameCollection => fileNames;

        /// <summary>Shows nothing here and answers Cancel.</summary>
        public CommonFileDialogResult ShowDialog() => CommonFileDialogResult.Cancel;

        public void Dispose()
        {
        }
    }

    public sealed class CommonOpenFileDialog : CommonFileDialog
    {
        public CommonOpenFileDialog()
        {
        }

        public CommonOpenFileDialog(string name)
            : base(name)
        {
        }

        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        public IEnumerable<string> FileNames => FileNameCollection;
    }

    public sealed class CommonSaveFileDialog : CommonFileDialog
    {
    }
}
