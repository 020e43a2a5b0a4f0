using System.Windows;
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Explorer.ViewModel.Notifications;
using DorviVio.Windows.Explorer.Windows;

namespace DorviVio.Windows.Explorer.WindowControllers;

/// <summary>
/// Controller for the Notifications window.
/// This is a singleton window with a single shared view model.
/// </summary>
public class NotificationsWindowController : WindowController<NotificationsWindow, NotificationsWindowState>
{
    /// <summary>
    /// The lifetime scope goes to the base controller, which resolves the window and its view model
    /// from it.
    /// </summary>
    public NotificationsWindowController(ILifetimeScope resolver) : base(resolver)
    {
        // Both flags must be set here, before any window is opened.
        IsSingleWindow = true;
        IsSingleViewModel = true;
    }
}
