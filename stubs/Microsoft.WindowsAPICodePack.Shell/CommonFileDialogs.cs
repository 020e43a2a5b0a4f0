// Stand-in for Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell; not served): the common
// file dialogs with the members the code sets and reads. ShowDialog shows the .NET Framework's own
// dialogs (System.Windows.Forms OpenFileDialog, SaveFileDialog, and FolderBrowserDialog for a
// folder picker) with the title, folder, default name and filters set, and answers Ok with the
// names chosen or Cancel.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok = 1,
        Cancel = 2
    }

    public class CommonFileDialogFilter
    {
        private readonly string displayName;
        private readonly string pattern;

        /// <summary>The one extension is given as ".csv", as the export passes it.</summary>
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            this.displayName = displayName;
            pattern = "*" + extensionList;
        }

        /// <summary>The filter in the form of a WinForms dialog: "name (*.csv)|*.csv".</summary>
        internal string ToFormsFilter() => $"{displayName} ({pattern})|{pattern}";
    }

    public class CommonFileDialogFilterCollection : Collection<CommonFileDialogFilter>
    {
        internal string ToFormsFilter() => string.Join("|", this.Select(f => f.ToFormsFilter()));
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

        /// <summary>The WinForms dialogs always show the places bar; kept for the callers that set it.</summary>
        public bool ShowPlacesList { get; set; }

        public bool EnsurePathExists { get; set; }

        public bool EnsureFileExists { get; set; }

        /// <summary>The WinForms dialogs offer file-system items only; kept for the callers that set it.</summary>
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

        /// <summary>The folder the dialog opens in: InitialDirectory, else DefaultDirectory.</summary>
        protected string StartDirectory => string.IsNullOrEmpty(InitialDirectory) ? DefaultDirectory : InitialDirectory;

        /// <summary>Shows the dialog (on the calling thread, which must be an STA thread such as the UI's) and keeps the names chosen.</summary>
        public CommonFileDialogResult ShowDialog()
        {
            fileNames.Clear();
            IEnumerable<string> chosen = Show();
            if (chosen == null)
            {
                return CommonFileDialogResult.Cancel;
            }

            fileNames.AddRange(chosen);
            return CommonFileDialogResult.Ok;
        }

        /// <summary>Shows the framework's dialog; the names chosen, or null when it was cancelled.</summary>
        protected abstract IEnumerable<string> Show();

        /// <summary>Sets what both WinForms file dialogs share.</summary>
        protected void SetUp(FileDialog dialog)
        {
            dialog.Title = Title;
            dialog.InitialDirectory = StartDirectory;
            dialog.FileName = DefaultFileName;
            dialog.DefaultExt = DefaultExtension?.TrimStart('.');
            dialog.AddExtension = !string.IsNullOrEmpty(dialog.DefaultExt);
            dialog.CheckPathExists = EnsurePathExists;
            dialog.Filter = Filters.ToFormsFilter();
        }

        /// <summary>Each WinForms dialog is made and disposed within ShowDialog; nothing is held between calls.</summary>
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

        /// <summary>Files only: the framework's folder browser picks one folder.</summary>
        public bool Multiselect { get; set; }

        public IEnumerable<string> FileNames => FileNameCollection;

        protected override IEnumerable<string> Show()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    dialog.Description = Title;
                    dialog.SelectedPath = StartDirectory ?? "";
                    dialog.ShowNewFolderButton = true;
                    return dialog.ShowDialog() == DialogResult.OK ? new[] { dialog.SelectedPath } : null;
                }
            }

            using (var dialog = new OpenFileDialog())
            {
                SetUp(dialog);
                dialog.Multiselect = Multiselect;
                dialog.CheckFileExists = EnsureFileExists;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileNames : null;
            }
        }
    }

    public sealed class CommonSaveFileDialog : CommonFileDialog
    {
        /// <summary>
        /// EnsureFileExists is not handed on: the name typed in a save dialog is the new file's,
        /// which does not exist yet; an existing one is confirmed by the overwrite prompt.
        /// </summary>
        protected override IEnumerable<string> Show()
        {
            using (var dialog = new SaveFileDialog())
            {
                SetUp(dialog);
                dialog.OverwritePrompt = true;
                return dialog.ShowDialog() == DialogResult.OK ? new[] { dialog.FileName } : null;
            }
        }
    }
}
