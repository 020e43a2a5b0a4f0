/*
 * Type-ahead search for a DataGrid of StorageItem. Typed characters build up into a prefix, and
 * the first item whose Title starts with it (culture-aware, case-insensitive) is scrolled to, made
 * current and selected. A one-shot timer clears the prefix once a second passes without typing.
 * Typing does nothing unless the selected row exists and is not being edited.
 */
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalsaRio.Log;
using Microsoft.Xaml.Behaviors;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Behaviors
{
    public class DataGridQuickSearchBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Milliseconds without input after which the built-up prefix is discarded.
        /// </summary>
        private static int KEY_PRESS_TIMER_PERIOD = 1000; 
        
        private Timer _keyPressTimer;
        /// <summary>
        /// Grown by the input handler and cleared by the timer callback, which runs on a thread
        /// pool thread.
        /// </summary>
        private StringBuilder _keyString = new StringBuilder();

        private DataGrid _dgFilesGrid;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTextInput += AssociatedObject_PreviewTextInput;
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (_dgFilesGrid == null)
                _dgFilesGrid = sender as DataGrid;

            DataGridRow selectedDataGridRow = null;
            try
            {
                // If there is no selection, SelectedIndex is -1, no container is found and the
                // handler returns below.
                selectedDataGridRow = (DataGridRow)_dgFilesGrid.ItemContainerGenerator.ContainerFromIndex(_dgFilesGrid.SelectedIndex);
            }
            catch { }
            if (selectedDataGridRow == null || selectedDataGridRow.IsEditing)
                return;

            string newKeyString = e.Text;
            int now = e.Timestamp;

            if (_keyPressTimer == null)
            {
                // Created disarmed with an Infinite due time; each keystroke arms it again below.
                _keyPressTimer = new Timer(KeyPressTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            }

            _keyString.Append(newKeyString);

            // Cast throws if any item in the grid is not a StorageItem.
            var files = _dgFilesGrid.Items.Cast<StorageItem>();
            if (files == null)
                return;

            // Typing "r" and then "e" within a second searches for titles that start with "re";
            // the first match in item order wins.
            var foundItem = files.FirstOrDefault(f => f.Title.StartsWith(_keyString.ToString(), StringComparison.CurrentCultureIgnoreCase));
            if (foundItem != null)
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    _dgFilesGrid.ScrollIntoView(foundItem);
                    _dgFilesGrid.CurrentItem = foundItem;
                    _dgFilesGrid.SelectedItem = foundItem;
                });
            }

            // Resetting the due time on every key keeps the prefix alive until one full second
            // passes with no input.
            _keyPressTimer.Change(KEY_PRESS_TIMER_PERIOD, Timeout.Infinite);
        }

        private void KeyPressTimerCallback(object state)
        {
            _keyPressTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _keyString.Clear();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewTextInput -= AssociatedObject_PreviewTextInput;
        }
    }
}
