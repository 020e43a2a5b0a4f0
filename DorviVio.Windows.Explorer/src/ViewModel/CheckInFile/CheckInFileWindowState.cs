/*
 * Holds the state behind a check-in dialog for one stored file: the name shown, the user's
 * comments and whether the file stays checked out afterwards. The constructor accepts either a
 * checked-out wrapper or a storage item, unwraps it, and the FileItem setter then fills the file
 * name and window title. It also resolves the check-in command from the Autofac scope, handing
 * over this instance as the waitable view model, and wraps Loaded in a delegate command for the
 * view. GetErrors always returns an empty list, and HasErrors turns true once Loaded runs.
 */
using Autofac;
using DorviVio.Windows.Explorer.Commands.CheckInFile;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.QuickAccess;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.CheckInFile
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class CheckInFileWindowState : IWaitableViewModel, ICloseableViewModel, INotifyDataErrorInfo, ICancelableViewModel
    {
        private static NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private bool _IsFromCheckedOut;
        private string _fileName;
        private string _windowTitle;
        private string _comments;
        private bool _isRetainCheckOut;
        private StorageItem _fileItem;
        private EventHandler<DataErrorsChangedEventArgs> _errorsChangedHandler = null;
        private bool _isLoadingFiles;
        private bool _closeTrigger;
        private ICommand _loadedCommand;
        private ICommand _checkInFileCommand;
        private IView _view;
        private bool _hasErrors;

        /// <summary>
        /// The displayed name is cut to this many characters before the extension is added back.
        /// </summary>
        private static int MAX_FILE_LENGTH_VIEW = 50;
        private static string REPLACEMENT = "...";

        private static string sStringCheckInFileWindowTitle
        {
            get
            {
                // The as cast yields null when the resource is not a string, so WindowTitle can
                // end up null.
                return (Application.Current.Resources["StringCheckInFileWindowTitle"] as string);
            }
        }

        public bool IsFromCheckedOut
        {
            get { return _IsFromCheckedOut; }
            private set { _IsFromCheckedOut = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Suppresses PostSharp's dependency-analysis errors for this getter, which reads static
        /// fields and calls string methods.
        /// </summary>
        [SafeForDependencyAnalysis]
        public string FileNameForView
        {
            get
            {
                if (string.IsNullOrEmpty(FileName))
                {
                    return FileName;
                }
                string result = FileName;
                // A 60-character "report.docx"-style name keeps its first 47 characters, adds
                // "..." and then ".docx", giving 55 characters. So the result can be longer than
                // the limit by the extension's length.
                if (result.Length > MAX_FILE_LENGTH_VIEW && result.Length > REPLACEMENT.Length && MAX_FILE_LENGTH_VIEW > REPLACEMENT.Length)
                {
                    // With no dot, the start index is the string length, which gives an empty
                    // suffix. The result is then exactly 50 characters.
                    string suffixInFileName = result.Substring(result.LastIndexOf(".") > -1 ? result.LastIndexOf(".") : result.Length);
                    result = result.Substring(0, MAX_FILE_LENGTH_VIEW - REPLACEMENT.Length) + REPLACEMENT + suffixInFileName;
                }
                return result;
            }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            set { _windowTitle = value; }
        }

        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public bool IsRetainCheckOut
        {
            get { return _isRetainCheckOut; }
            set { _isRetainCheckOut = value; }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            add { this._errorsChangedHandler += value; }
            remove { this._errorsChangedHandler -= value; }
        }

        public StorageItem FileItem
        {
            get { return _fileItem; }
            private set
            {
                _fileItem = value;
                // A null item gives an empty name, which FileNameForView returns unchanged.
                FileName = _fileItem?.Title ?? "";
                WindowTitle = sStringCheckInFileWindowTitle;
            }
        }

        public bool IsLoadingFiles
        {
            get { return _isLoadingFiles; }
            set { _isLoadingFiles = value; }
        }

        public bool IsNotLoadingFiles
        {
            get { return !IsLoadingFiles; }
        }

        public bool CloseTrigger
        {
            get { return _closeTrigger; }
            set { _closeTrigger = value; }
        }

        public ICommand LoadedCommand
        {
            get { return _loadedCommand; }
            private set { _loadedCommand = value; }
        }

        public ICommand CheckInFileCommand
        {
            get { return _checkInFileCommand; }
            private set { _checkInFileCommand = value; }
        }

        public IView View
        {
            get { return _view; }
            private set
            {
                _view = value;
            }
        }

        public bool HasErrors
        {
            get { return _hasErrors; }
        }

        public CheckInFileWindowState(ILifetimeScope resolver, IView view, object item)
        {
            View = view;
            // Only the checked-out wrapper sets IsFromCheckedOut. Any object that is neither type
            // leaves FileItem null.
            if (item is CheckedOutItemEx)
            {
                FileItem = (item as CheckedOutItemEx).StorageItem;
                IsFromCheckedOut = true;
            }
            else
            {
                FileItem = item as StorageItem;
            }
            LoadedCommand = new Telerik.Windows.Controls.DelegateCommand(Loaded);
            // The TypedParameter makes Autofac pass this instance wherever the command's
            // constructor asks for an IWaitableViewModel.
            CheckInFileCommand = resolver.Resolve<CheckInFileCommand>(new TypedParameter(typeof(IWaitableViewModel), this));
        }

        protected virtual void Loaded(object parameter)
        {
            // This is the only assignment to _hasErrors, because HasErrors has no setter. No
            // ErrorsChanged handler is invoked here.
            _hasErrors = true;
        }

        public virtual bool Validate()
        {
            return true;
        }

        public IEnumerable GetErrors(string propertyName)
        {
            return new List<string>();
        }

        public bool IsCanCancel()
        {
            return true;
        }
    }
}
