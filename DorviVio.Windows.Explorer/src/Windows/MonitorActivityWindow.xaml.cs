/*
 * Window whose activity grid binds by property name to MonitorActivities on a data context
 * supplied from outside.
 */
using DorviVio.Windows.Explorer.Interfaces;
using System.Windows;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class MonitorActivityWindow
    {
        #region Constructor

        public MonitorActivityWindow()
        {
            InitializeComponent();

            // The path is a literal string, so renaming the source property breaks the binding
            // without any compile error.
            dgMonitorActivities.SetBinding(Telerik.Windows.Controls.RadGridView.ItemsSourceProperty, new Binding("MonitorActivities"));
        }

        #endregion
    }
}
