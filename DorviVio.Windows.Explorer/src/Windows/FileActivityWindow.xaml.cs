/*
 * Shows file activity in four grids bound to the queues and notifications of a
 * FileActivityWindowState, and exposes the most recently constructed window through the static
 * Instance. Closing the window hides it instead, so the window and its state stay available.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using DorviVio.Windows.Common;
using NLog;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Windows
{
    /// <summary>
    /// Interaction logic for FileActivityWindow.xaml
    /// </summary>
    public partial class FileActivityWindow : DorviVioWindow
    {
        public static FileActivityWindow Instance { get; private set; }

        private static NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private FileActivityWindowState ViewModel { get { return this.DataContext as FileActivityWindowState; } }

        public FileActivityWindow()
        {
            InitializeComponent();

            // Each new window overwrites this reference, and Window_Closed clears it.
            Instance = this;

            dgMyItems.SetBinding(DataGrid.ItemsSourceProperty, new Binding("MyQueue"));
            dgSyncItems.SetBinding(DataGrid.ItemsSourceProperty, new Binding("SyncQueue"));
            dgFailedItems.SetBinding(DataGrid.ItemsSourceProperty, new Binding("FailedItems"));
            dgNotifications.SetBinding(DataGrid.ItemsSourceProperty, new Binding("Notifications"));

            // Set after the bindings; WPF re-evaluates them when the DataContext changes, so the
            // grids still pick up the state's collections.
            this.DataContext = new FileActivityWindowState(this);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Instance = null;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window object alive, so Instance stays valid after the user
            // closes the window.
            e.Cancel = true;
            Hide();
        }
    }
}
