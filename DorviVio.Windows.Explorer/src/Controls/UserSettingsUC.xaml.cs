/*
 * Code-behind of a settings control that exposes its two PasswordBox values through the password
 * supplier interfaces. Each box's PasswordChanged event is forwarded as a parameterless Action
 * event, and the providers grid is bound in code to Providers on the control's DataContext.
 */
using DorviVio.Windows.Explorer.Interfaces;
using GalsaRio.Common.Wpf.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DorviVio.Windows.Explorer.Controls
{
    /// <summary>
    /// Interaction logic for UserSettingsUC.xaml
    /// </summary>
    public partial class UserSettingsUC : UserControl, IPasswordSupplier, IProxyPasswordSupplier
    {
        public event Action PasswordChanged;
        public event Action ProxyPasswordChanged;
        public UserSettingsUC()
        {
            InitializeComponent();
            txtPassword.PasswordChanged += TxtPassword_PasswordChanged;
            txtProxyPassword.PasswordChanged += TxtProxyPassword_PasswordChanged;
            // The binding has only a path, so it resolves against whatever DataContext the control
            // inherits.
            dgProviders.SetBinding(DataGrid.ItemsSourceProperty, new Binding("Providers"));
        }

        private void TxtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.PasswordChanged?.Invoke();
        }

        private void TxtProxyPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.ProxyPasswordChanged?.Invoke();
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so callers read
        /// and write it through these methods.
        /// </summary>
        public string GetPassword()
        {
            return this.txtPassword.Password;
        }

        public void SetPassword(string value)
        {
            this.txtPassword.Password = value;
        }

        public string GetProxyPassword()
        {
            return this.txtProxyPassword.Password;
        }

        public void SetProxyPassword(string value)
        {
            txtProxyPassword.Password = value;
        }
    }
}
