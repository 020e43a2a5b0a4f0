/*
 * Keeps an editable copy of the third-sight enabled flag next to the stored config value, so a
 * settings screen can change, save or discard it. The constructor seeds the copy from the config.
 * Save writes it back, broadcasts the new value through the messenger, then runs the parent's save
 * and re-seeds. Cancel, once confirmed, re-seeds and then hands off to the parent's cancel.
 */
using System;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.ThirdSight.Interfaces;
using DorviVio.Windows.ThirdSight.Messages;
using GalsaRio.Common.Wpf.Commands;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.ThirdSight.ViewModel
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class ThirdSightSettingsState
    {
        #region Private members

        private IView _view;
        private IMessenger _messenger;
        private IThirdSightConfig _thirdSightConfig;
        private Action _callParentSaveCommand; //only for state
        private Action<bool> _callParentCancelCommand; //only for state
        /// <summary>
        /// Optional; when null, only this class's own flag counts toward IsAnyFieldsChanged.
        /// </summary>
        private Func<bool> _getParentIsAnyFieldsChanged;

        #endregion

        #region Properties

        public bool IsThirdSightEnabled { get; set; }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        #endregion

        #region Constructor(s)

        public ThirdSightSettingsState(IView view, IMessenger messenger, IThirdSightConfig thirdSightConfig, 
            Action callParentSaveCommand,
            Action<bool> callParentCancelCommand, 
            Func<bool> getParentIsAnyFieldsChanged)
        {
            _view = view;
            _messenger = messenger;
            _thirdSightConfig = thirdSightConfig;

            _callParentSaveCommand = callParentSaveCommand;
            _callParentCancelCommand = callParentCancelCommand;
            _getParentIsAnyFieldsChanged = getParentIsAnyFieldsChanged;

            SaveCommand = new DelegateCommand(Save);
            CancelCommand = new DelegateCommand(Cancel);

            Initialize();
        }

        #endregion

        #region private members

        /// <summary>
        /// True when the edited flag differs from the config or the parent reports changes. The
        /// non-short-circuiting | calls the parent delegate even when the flag already differs:
        /// with config true and flag false the result is true either way, but the parent is still
        /// asked.
        /// </summary>
        [DoNotNotify]
        [IgnoreAutoChangeNotification]
        public bool IsAnyFieldsChanged => _thirdSightConfig.IsEnabled != IsThirdSightEnabled | (_getParentIsAnyFieldsChanged?.Invoke() ?? false);

        private void Initialize()
        {
            IsThirdSightEnabled = _thirdSightConfig.IsEnabled;
        }

        private void Save(object parameter)
        {
            //save
            _thirdSightConfig.IsEnabled = IsThirdSightEnabled;

            //send a message to the application to enable/disable third sight features
            _messenger.Send(new ThirdSightSettingsChangeMessage(IsThirdSightEnabled));

            //reset 
            _callParentSaveCommand?.Invoke();
            // Re-reading the config makes IsAnyFieldsChanged false again, since the config now
            // equals the flag.
            Initialize();
        }

        private void Cancel(object parameter)
        {
            // No is the default button; any answer other than Yes keeps the pending edits.
            if (_view.ShowMessageBox("Are you sure?", MessageBoxButton.YesNo, MessageBoxImage.Question,
                MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // Reverts the flag to the stored value before the parent's cancel runs with true.
                Initialize();
                _callParentCancelCommand?.Invoke(true);
            }
        }

        #endregion
    }
}
