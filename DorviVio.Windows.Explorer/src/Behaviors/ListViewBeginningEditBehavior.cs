/*
 * Registers an attached ICommand with no change callback, so setting it only stores the command on
 * the element for code that reads it through GetCommand.
 */
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Behaviors
{
    public static class ListViewBeginningEditBehavior
    {
        public static readonly DependencyProperty CommandProperty =
       DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ListViewBeginningEditBehavior));

        public static ICommand GetCommand(DependencyObject listView)
        {
            return (ICommand)listView.GetValue(CommandProperty);
        }
        public static void SetCommand(DependencyObject listView, ICommand value)
        {
            listView.SetValue(CommandProperty, value);
        }
    }
}
