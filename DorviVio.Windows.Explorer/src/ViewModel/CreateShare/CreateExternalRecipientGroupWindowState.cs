/*
 * View-model state for a dialog that creates an external recipient group from a name and a given
 * recipient array. The save command checks that the name is not empty, asks the share SOAP handler
 * to create the group, stores the returned id and sets OkTrigger. The cancel command only sets
 * CancelTrigger. IsLoading is true during the server call. An empty name is reported through
 * ErrorsChanged and GetErrors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class CreateExternalRecipientGroupWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel
    {
        private bool _isLoading;
        private string _externalGroupName;
        private ExternalRecipient[] _externalRecipients;
        private bool _closeTrigger;
        private bool _okTrigger;
        private bool _cancelTrigger;
        private int _externalGroupId;
        private ICommand _cancelDialogCommand;
        private ICommand _saveCommand;
        private IView _view;
        private bool _hasErrors;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool IsLoading { get => _isLoading; set => _isLoading = value; }
        public string ExternalGroupName { get => _externalGroupName; set => _externalGroupName = value; }
        public ExternalRecipient[] ExternalRecipients { get => _externalRecipients; set => _externalRecipients = value; }
        public bool CloseTrigger { get => _closeTrigger; set => _closeTrigger = value; }
        public bool OkTrigger { get => _okTrigger; set => _okTrigger = value; }
        public bool CancelTrigger { get => _cancelTrigger; set => _cancelTrigger = value; }
        public int ExternalGroupId { get => _externalGroupId; set => _externalGroupId = value; }
        public ICommand CancelDialogCommand { get => _cancelDialogCommand; private set => _cancelDialogCommand = value; }
        public ICommand SaveCommand { get => _saveCommand; private set => _saveCommand = value; }
        public IView View { get => _view; private set => _view = value; }
        public bool HasErrors { get => _hasErrors; set => _hasErrors = value; }
        /// <summary>
        /// Alias of IsLoading, so both property names read and write the same field.
        /// </summary>
        public bool IsLoadingFiles { get => IsLoading; set => IsLoading = value; }

        public CreateExternalRecipientGroupWindowState(IView view, ExternalRecipient[] externalRecipients)
        {
            View = view;
            ExternalRecipients = externalRecipients;

            SaveCommand = new DelegateCommand(Save);
            // Cancelling makes no server call and leaves OkTrigger and ExternalGroupId unchanged.
            CancelDialogCommand = new DelegateCommand(delegate (Object obj) { CancelTrigger = true; });
        }

        private void Save(Object obj)
        {
            if (Validate())
            {
                // Set only after validation passes. The finally block clears it even if the call
                // or cast throws, and that exception still propagates because nothing catches it.
                IsLoading = true;
                try
                {
                    var result = ShareSoapHandler.Instance.CreateExternalGroup(ExternalGroupName, ExternalRecipients);
                    // A null or unsuccessful result leaves OkTrigger false and ExternalGroupId
                    // unchanged, and no error is reported.
                    if (result?.IsSuccess == true)
                    {
                        // Result is unboxed to int, which throws if it holds any other type.
                        ExternalGroupId = (int)result.Result;
                        OkTrigger = true;
                    }
                }
                finally
                {
                    IsLoading = false;
                }
            }
        }

        public virtual bool Validate()
        {
            var isValid = true;

            // Null and "" both fail; a whitespace-only name such as " " passes.
            if (string.IsNullOrEmpty(ExternalGroupName))
            {
                isValid = false;
                // Raised on every failed validation, so the view can query GetErrors for this
                // property. HasErrors is not changed here.
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(ExternalGroupName)));
            }

            return isValid;
        }

        public virtual IEnumerable GetErrors(string propertyName)
        {
            var errors = new List<string>();

            // Only ExternalGroupName can yield errors. Any other property name, including null,
            // gets an empty list.
            if (nameof(ExternalGroupName).Equals(propertyName) &&
                string.IsNullOrEmpty(ExternalGroupName))
            {
                errors.Add(LocaleStrings.Instance.StringNoRecipients);
            }

            return errors;
        }

        /// <summary>
        /// Always true, so cancelling is never blocked, even while IsLoading is set.
        /// </summary>
        public bool IsCanCancel()
        {
            return true;
        }
    }
}
