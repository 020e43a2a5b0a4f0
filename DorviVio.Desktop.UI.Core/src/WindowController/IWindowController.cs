/*
 * Contract for a controller that owns one window, creates it on demand and shows it either
 * modelessly or modally.
 */
using System.Windows;
using Autofac;

namespace DorviVio.Desktop.UI.Core.WindowController
{
    public interface IWindowController
    {
        Window Window { get; }

        Window CreateWindow();

        void ShowWindow();

        void ShowWindow(bool isModal = false);

        MessageBoxResult ShowDialog();
    }
}
