/*
 * When the feature is enabled, this control adds itself to the debug settings panel of a settings
 * window and takes over that panel's Save and Cancel buttons. It finds the panel and the buttons
 * by name, reads the commands they are bound to, and reads the view-model property behind Save's
 * enabled state. It wraps these in a ThirdSightSettingsState and makes that its DataContext. It
 * then rebinds both buttons to that state, which still runs the original commands. The service
 * adds the control to SettingsGrid after construction.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.ThirdSight.Interfaces;
using DorviVio.Windows.ThirdSight.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.ThirdSight.Controls
{
    /// <summary>
    /// Interaction logic for ThirdSightSettingsUC.xaml
    /// </summary>
    public partial class ThirdSightSettingsUC : UserControl
    {
        /// <summary>
        /// Stays null when the feature is disabled or the debug grid is not found; the service
        /// checks this before adding the control.
        /// </summary>
        public Grid SettingsGrid { get; private set; }

        public ThirdSightSettingsUC(
            IView view, 
            IMessenger messenger, 
            IThirdSightConfig thirdSightConfig)
        {
            InitializeComponent();
            // When disabled, no lookup happens and the control is never placed anywhere.
            if (thirdSightConfig.IsEnabled)
            {
                InjectSettingsGroup(view, messenger, thirdSightConfig);
            }
        }

        private void InjectSettingsGroup(
            IView view, 
            IMessenger messenger, 
            IThirdSightConfig thirdSightConfig)
        {
            // Every element is looked up by name; if the debug grid is missing, the method ends
            // silently.
            UserControl ucDebug = view.Window.FindName("ucDebug") as UserControl;
            SettingsGrid = ucDebug?.FindName("gridDebugSettings") as Grid;
            if (SettingsGrid != null)
            {
                // Appends an auto-height row and assigns this control to that last row, so it sits
                // below the existing settings. The control is not added to Children here.
                SettingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(this, SettingsGrid.RowDefinitions.Count - 1);
                RadButton btnSave = ucDebug?.FindName("btnSave") as RadButton;
                RadButton btnCancel = ucDebug?.FindName("btnCancel") as RadButton;
                ICommand commandSave = null, commandCancel = null;
                PropertyInfo propertyIsAnyFieldsChanged = null;
                if (btnSave != null)
                {
                    BindingExpression beSave = BindingOperations.GetBindingExpression(btnSave, ButtonBase.CommandProperty);
                    // Reads the command the button currently holds, through the binding's target,
                    // so the original command can be wrapped before the binding is replaced.
                    commandSave = beSave.Target.GetValue(beSave.TargetProperty) as ICommand;

                    Binding beIsEnabled = BindingOperations.GetBinding(btnSave, UIElement.IsEnabledProperty);
                    // The path of Save's IsEnabled binding names the debug view-model property,
                    // for example IsAnyFieldsChanged. It is resolved by reflection so it can be
                    // polled later.
                    string propertyName = beIsEnabled.Path.Path;
                    propertyIsAnyFieldsChanged = ucDebug.DataContext.GetType().GetProperty(
                        propertyName, 
                        BindingFlags.Instance | BindingFlags.Public);
                }

                if (btnCancel != null)
                {
                    BindingExpression beCancel = BindingOperations.GetBindingExpression(btnCancel, ButtonBase.CommandProperty);
                    commandCancel = beCancel.Target.GetValue(beCancel.TargetProperty) as ICommand;
                }

                // All three pieces are required; if any is missing, no DataContext is set and the
                // buttons keep their original bindings.
                if (propertyIsAnyFieldsChanged != null && commandSave != null && commandCancel != null)
                {
                    // Save runs the original command with a null parameter and Cancel forwards its
                    // argument. The changed check re-reads the property from the debug DataContext
                    // on every call and casts it to bool.
                    var tsViewModel = new ThirdSightSettingsState(
                        view, 
                        messenger, 
                        thirdSightConfig, 
                        () => commandSave.Execute(null), 
                        f => commandCancel.Execute(f), 
                        () => (bool)propertyIsAnyFieldsChanged.GetValue(ucDebug.DataContext, null));
                    DataContext = tsViewModel;

                    if (ucDebug.DataContext is INotifyPropertyChanged notifyPropertyChanged)
                    {
                        notifyPropertyChanged.PropertyChanged += (s, e) =>
                        {
                            if (e.PropertyName.Equals(nameof(tsViewModel.IsAnyFieldsChanged)))
                            {
                                //This will sync the changes to ThirdSightSettingsState
                                //whenever SettingsState changed.
                                NotifyPropertyChangedServices.SignalPropertyChanged(tsViewModel, e.PropertyName);
                            }
                        };
                    }

                    if (btnSave != null)
                    {
                        // After rebinding, the enabled state of both buttons follows the wrapper's
                        // IsAnyFieldsChanged instead of the debug view model.
                        btnSave.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(ThirdSightSettingsState.SaveCommand)) { Source = tsViewModel });
                        btnSave.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(ThirdSightSettingsState.IsAnyFieldsChanged)) { Source = tsViewModel });
                    }
                    if (btnCancel != null)
                    {
                        btnCancel.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(ThirdSightSettingsState.CancelCommand)) { Source = tsViewModel });
                        btnCancel.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(ThirdSightSettingsState.IsAnyFieldsChanged)) { Source = tsViewModel });
                    }
                }
            }
        }
    }
}
