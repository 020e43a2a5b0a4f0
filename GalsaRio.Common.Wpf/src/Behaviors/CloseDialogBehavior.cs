/*
 * Closes a dialog Window from bound data: when OkTrigger or CancelTrigger turns true, the behavior
 * sets DialogResult on its attached window to true or false, and in WPF that closes a window
 * opened with ShowDialog. Each static change callback forwards to an instance method that reads
 * the current value, so only a change to true does anything. A trigger must go back to false
 * before it can close a window again.
 */
using System.Windows;

using Microsoft.Xaml.Behaviors;


namespace GalsaRio.Common.Wpf.Behaviors
{
    public class CloseDialogBehavior : Behavior<Window>
    {
        #region OkTrigger Property

        public static readonly DependencyProperty OkTriggerProperty =
            DependencyProperty.Register(nameof(OkTrigger), typeof(bool), typeof(CloseDialogBehavior),
                new PropertyMetadata(false, OnOkTriggerChanged));

        public bool OkTrigger
        {
            get { return (bool)GetValue(OkTriggerProperty); }
            set { SetValue(OkTriggerProperty, value); }
        }

        private static void OnOkTriggerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as CloseDialogBehavior)?.OnOkTriggerChanged();
        }

        private void OnOkTriggerChanged()
        {
            // WPF throws InvalidOperationException here unless the window was shown with
            // ShowDialog.
            if (OkTrigger)
                AssociatedObject.DialogResult = true;
        }

        #endregion // OkTrigger Property

        #region CancelTrigger Property

        public static readonly DependencyProperty CancelTriggerProperty =
            DependencyProperty.Register(nameof(CancelTrigger), typeof(bool), typeof(CloseDialogBehavior),
                new PropertyMetadata(false, OnCancelTriggerChanged));

        public bool CancelTrigger
        {
            get { return (bool)GetValue(CancelTriggerProperty); }
            set { SetValue(CancelTriggerProperty, value); }
        }

        private static void OnCancelTriggerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as CloseDialogBehavior)?.OnCancelTriggerChanged();
        }

        private void OnCancelTriggerChanged()
        {
            // Follows the same path as OkTrigger but with a false result, so the caller of
            // ShowDialog can tell a cancel from an OK.
            if (CancelTrigger)
                AssociatedObject.DialogResult = false;
        }

        #endregion // CancelTrigger Property
    }
}
