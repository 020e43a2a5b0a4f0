using DorviVio.Windows.Explorer.Controls;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using DorviVio.Windows.Explorer.Windows;
using System;
using System.Windows;
using System.Windows.Input;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Commands.Settings {
    /// <summary>used when the debug page has been first displayed</summary>
    public class DebugPageLoadedCommand : ICommand {
        #region ICommand Members        

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) {
            return true;
        }
        /// <summary>
        /// Each lookup below quietly returns when its cast fails, so a parameter that is not a
        /// DebugUC, or a control not hosted in a SettingsWindow bound to SettingsWindowState,
        /// leaves the selection unchanged.
        /// </summary>
        public void Execute(object parameter) {
            DebugUC debugUC = parameter as DebugUC;
            if (debugUC == null)
                return;
            // The window is resolved from the control at run time, so this must run after the
            // control is attached to its window.
            SettingsWindow settingsWindow = Window.GetWindow(debugUC) as SettingsWindow;
            if (settingsWindow == null)
                return;
            SettingsWindowState settingsWindowState = settingsWindow.DataContext as SettingsWindowState;
            if (settingsWindowState == null)
                return;
            // try and select the next tab
            // but only if the current tab is page 6, there is a next tab, and we are not in debug mode already
            if (!settingsWindowState.IsDebugMode && settingsWindowState.SelectedPageIndex == 6 && (settingsWindowState.SelectedPageIndex < (settingsWindow.TabsCount - 1)))
                settingsWindowState.SelectedPageIndex++;
        }
        #endregion
    }
}
