/*
 * Attached IsEnabled and IsInteger flags for an element share one change callback, which adds the
 * PreviewKeyDown handler when the changed flag turns true and removes it when it turns false. The
 * key handler reads the sender's IsInteger value.
 */
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Behaviors
{
    public class NumericTextBoxBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(NumericTextBoxBehavior),
                new PropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// This flag uses the same change callback as IsEnabled, so changing it also adds or
        /// removes the key handler.
        /// </summary>
        public static readonly DependencyProperty IsIntegerProperty =
            DependencyProperty.RegisterAttached("IsInteger", typeof(bool), typeof(NumericTextBoxBehavior),
                new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }
        public static bool GetIsInteger(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsIntegerProperty);
        }
        public static void SetIsInteger(DependencyObject obj, bool value)
        {
            obj.SetValue(IsIntegerProperty, value);
        }
        private static void OnIsEnabledChanged(DependencyObject dep, DependencyPropertyChangedEventArgs e)
        {
            // The flags must only be set on a FrameworkElement; any other element makes this cast
            // throw InvalidCastException.
            var element = (FrameworkElement)dep;
            if ((bool)e.NewValue)
            {
                element.PreviewKeyDown += Fe_PreviewKeyDown;
            }
            else
            {
                element.PreviewKeyDown -= Fe_PreviewKeyDown;
            }
        }

        private static void Fe_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var control = sender as DependencyObject;
            GetIsInteger(control);
        }
    }
}
