#region Code description
/* 
Description: Behavior for Button and Checkbox
 
GalsaRio.Common.Wpf.Behaviors.CheckboxToogleByButtonBehavior.ToggleButton="{x:Reference Name=btnAdvSettings}"
GalsaRio.Common.Wpf.Behaviors.CheckboxToogleByButtonBehavior.LinkedCheckbox="{x:Reference Name=chkExpandWindow2}"
*/
#endregion

using System.Windows;
using System.Windows.Controls;

namespace GalsaRio.Common.Wpf.Behaviors
{
    /// <summary>
    /// Lets a Button flip a CheckBox. Setting ToggleButton on a CheckBox subscribes to the button's
    /// Click and stores the CheckBox back on the button through LinkedCheckbox, which the click
    /// handler reads to find its target.
    /// </summary>
    public static class CheckboxToogleByButtonBehavior
    {
        #region ToggleButton
        /// <summary>
        /// The change callback does all the wiring, so the link exists only while this property
        /// holds a button; clearing it to null unhooks the old button.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonProperty = DependencyProperty.RegisterAttached("ToggleButton",typeof(Button),typeof(CheckboxToogleByButtonBehavior),new FrameworkPropertyMetadata(OnToggleButtonChanged));
        public static Button GetToggleButton(DependencyObject checkbox)
        {
            return (Button)checkbox.GetValue(ToggleButtonProperty);
        }
        public static void SetToggleButton(DependencyObject checkbox, Button value)
        {
            checkbox.SetValue(ToggleButtonProperty, value);
        }

        /// <summary>
        /// OnToggleButtonChanged sets this on the Button rather than markup. It has no callback,
        /// and a button holds a single checkbox: the one linked last.
        /// </summary>
        public static readonly DependencyProperty LinkedCheckboxProperty = DependencyProperty.RegisterAttached("LinkedCheckbox",typeof(CheckBox),typeof(CheckboxToogleByButtonBehavior),new FrameworkPropertyMetadata());
        public static CheckBox GetLinkedCheckbox(DependencyObject button)
        {
            return (CheckBox)button.GetValue(LinkedCheckboxProperty);
        }
        public static void SetLinkedCheckbox(DependencyObject button, CheckBox value)
        {
            button.SetValue(LinkedCheckboxProperty, value);
        }

        /// <summary>
        /// Runs on each change of ToggleButton. Targets that are not a CheckBox are ignored, so the
        /// property does nothing on other elements.
        /// </summary>
        private static void OnToggleButtonChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var checkbox = depObj as CheckBox;
            if (checkbox == null) return;
            var oldButton = e.OldValue as Button;
            if (oldButton != null)
            {
                // Unhooking first stops a replaced button from still toggling this checkbox.
                oldButton.Click -= ButtonClicked;
                SetLinkedCheckbox(oldButton, null);
            }
            var newButton = e.NewValue as Button;
            if (newButton != null)
            {
                newButton.Click += ButtonClicked;
                SetLinkedCheckbox(newButton, checkbox);
            }
        }

        /// <summary>
        /// Every linked button shares this one static handler, which finds its checkbox from the
        /// sender rather than from a closure.
        /// </summary>
        private static void ButtonClicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null) return;
            var checkbox = GetLinkedCheckbox(button);
            if (checkbox == null) return;
            // A disabled checkbox is left as it is, so the button cannot change a checkbox that
            // the user cannot change directly.
            if (checkbox.IsEnabled)
            {
                // Null (indeterminate) counts as unchecked and so becomes true; after a click the
                // state is only ever true or false.
                checkbox.IsChecked = !(checkbox.IsChecked ?? false);
            }
        }
        #endregion
    }
}
