/*
 * Declares a view abstraction that pairs a WPF Window with two sets of overloads, each showing a
 * message and returning the user's MessageBoxResult. Within each set, the overloads add a title,
 * then buttons, an image and a default result, in the same order as WPF's MessageBox.Show. Only
 * the ShowMessageBox set goes one step further and also accepts MessageBoxOptions.
 */
using System.Windows;

namespace DorviVio.Windows.Explorer.Interfaces
{
    public interface IView
    {
        /// <summary>
        /// The WPF window that backs this view.
        /// </summary>
        Window Window { get; }

        /// <summary>
        /// This is the shortest ShowDialog form. The overloads after it add buttons, image and
        /// default result in turn, first without a title and then with one.
        /// </summary>
        MessageBoxResult ShowDialog(string message);
        MessageBoxResult ShowDialog(string message, MessageBoxButton buttons);
        MessageBoxResult ShowDialog(string message, MessageBoxButton buttons, MessageBoxImage image);
        MessageBoxResult ShowDialog(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult);
        MessageBoxResult ShowDialog(string message, string title);
        MessageBoxResult ShowDialog(string message, string title, MessageBoxButton buttons);
        MessageBoxResult ShowDialog(string message, string title, MessageBoxButton buttons, MessageBoxImage image);
        MessageBoxResult ShowDialog(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult);

        /// <summary>
        /// These follow the same pattern as the ShowDialog overloads. The longest form of each
        /// title variant also takes MessageBoxOptions.
        /// </summary>
        MessageBoxResult ShowMessageBox(string message);
        MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons);
        MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image);
        MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult);
        MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, MessageBoxOptions options);
        MessageBoxResult ShowMessageBox(string message, string title);
        MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons);
        MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image);
        MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult);
        MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, MessageBoxOptions options);
    }
}
