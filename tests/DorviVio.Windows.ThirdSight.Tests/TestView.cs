using System.Collections.Generic;
using System.Windows;
using DorviVio.Windows.Explorer.Interfaces;

namespace DorviVio.Windows.ThirdSight.Tests
{
    /// <summary>
    /// A window's view: records what it is asked to show and answers every box with Answer.
    /// </summary>
    public class TestView : IView
    {
        public List<string> Messages { get; } = new List<string>();
        public MessageBoxResult Answer { get; set; } = MessageBoxResult.OK;
        public Window Window => null;

        private MessageBoxResult Show(string message)
        {
            Messages.Add(message);
            return Answer;
        }

        public MessageBoxResult ShowDialog(string message) => Show(message);
        public MessageBoxResult ShowDialog(string message, MessageBoxButton buttons) => Show(message);
        public MessageBoxResult ShowDialog(string message, MessageBoxButton buttons, MessageBoxImage image) => Show(message);
        public MessageBoxResult ShowDialog(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult) => Show(message);
        public MessageBoxResult ShowDialog(string message, string title) => Show(message);
        public MessageBoxResult ShowDialog(string message, string title, MessageBoxButton buttons) => Show(message);
        public MessageBoxResult ShowDialog(string message, string title, MessageBoxButton buttons, MessageBoxImage image) => Show(message);
        public MessageBoxResult ShowDialog(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult) => Show(message);
        public MessageBoxResult ShowMessageBox(string message) => Show(message);
        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons) => Show(message);
        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image) => Show(message);
        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult) => Show(message);
        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, MessageBoxOptions options) => Show(message);
        public MessageBoxResult ShowMessageBox(string message, string title) => Show(message);
        public MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons) => Show(message);
        public MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image) => Show(message);
        public MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult) => Show(message);
        public MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, MessageBoxOptions options) => Show(message);
    }
}
