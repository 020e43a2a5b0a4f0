/*
 * Exposes read-only views of the SettingsTC tab control (its tab count, selected item and selected
 * index) so other code can inspect the settings tabs without reaching into the control.
 */
using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Explorer.ViewModel.Settings;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class SettingsWindow : DorviVioWindow
    {
        public int TabsCount
        {
            get
            {
                return SettingsTC.Items.Count;
            }
        }

        public object SelectedTabVM
        {
            get
            {
                return SettingsTC.SelectedItem;
            }
        }

        /// <summary>
        /// Returns -1 when no tab is selected, as WPF selectors do.
        /// </summary>
        public int SelectedTagIndex
        {
            get
            {
                return SettingsTC.SelectedIndex;
            }
        }



        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}
