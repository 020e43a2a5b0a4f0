/*
 * Handles a properties request for a root item by showing an error message box. No properties
 * window is opened.
 */
using GalsaRio.PostSharp.Aspects;
using System;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Properties;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Log;
using PostSharp.Aspects.Dependencies;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class ShowPropertiesCommand : ICommand
    {
        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        [Log(DisablePriority = AspectPriorities.ErrorHandling, AttributeExclude = false)]
        [LogException(PropagateException = true)]
        public void Execute(object parameter)
        {
            // Any parameter that is not a RootItem, or a root without StorageInfo, does nothing.
            var rv = parameter as RootItem;
            
            if (rv?.StorageInfo != null)
            {
                MessageBox.Show("Not migrated from OldSync", MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion
    }
}
