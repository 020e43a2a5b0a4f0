/*
 * Closes the attached Window when the bound CloseTrigger becomes true, so a view model can close
 * its view by setting a flag. The callback runs only when the value actually changes and acts only
 * on true, so the flag must return to false before it can trigger again.
 */
using System.Windows;

using Microsoft.Xaml.Behaviors;



namespace GalsaRio.Common.Wpf.Behaviors
{
    public class CloseWindowBehavior : Behavior<Window>
    {
        #region CloseTrigger Property

        public static readonly DependencyProperty CloseTriggerProperty =
            DependencyProperty.Register(nameof(CloseTrigger), typeof(bool), typeof(CloseWindowBehavior),
                new PropertyMetadata(false, OnCloseTriggerChanged));

        public bool CloseTrigger
        {
            get { return (bool)GetValue(CloseTriggerProperty); }
            set { SetValue(CloseTriggerProperty, value); }
        }

        private static void OnCloseTriggerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            (obj as CloseWindowBehavior)?.OnCloseTriggerChanged();
        }

        private void OnCloseTriggerChanged()
        {
            // Close still raises the window's Closing event, and a handler there may cancel it.
            if (CloseTrigger)
                AssociatedObject.Close();
        }

        #endregion // CloseTrigger Property
    }
}
