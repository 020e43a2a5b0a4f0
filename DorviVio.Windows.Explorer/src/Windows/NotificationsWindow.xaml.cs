/*
 * Window that lists notifications from a NotificationsWindowState data context, which the caller
 * supplies.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.Explorer.ViewModel.Notifications;
using NLog;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class NotificationsWindow
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        #region Properties

        /// <summary>
        /// This is null whenever the DataContext is unset or is of another type.
        /// </summary>
        private NotificationsWindowState ViewModel => this.DataContext as NotificationsWindowState;

        #endregion

        #region Constructor

        public NotificationsWindow()
        {
            InitializeComponent();

            // The grid's items come from the Notifications property, resolved against the
            // DataContext assigned later.
            dgNotifications.SetBinding(DataGrid.ItemsSourceProperty, new Binding(nameof(NotificationsWindowState.Notifications)));
        }

        #endregion
    }
}
