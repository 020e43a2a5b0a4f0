/*
 * Base window for the application's views that implements IView with two families of prompts.
 * ShowDialog overloads open the application's own dialog through a CommonDialogController resolved
 * from the injected Autofac scope. ShowMessageBox overloads use the standard WPF MessageBox and
 * switch to the UI thread when called from another thread. Each short overload fills the missing
 * arguments with defaults and delegates to ShowDialogBox or the full ShowMessageBox. The window
 * also closes on Escape when its view model allows cancelling, and it announces itself on the
 * MvvmLight messenger once loaded.
 */
using Autofac;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.WindowControllers;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Windows
{
    public class DorviVioWindow : Window, IView
    {
        /// <summary>
        /// Scope used to resolve dialog controllers; ShowDialogBox requires it to be set.
        /// </summary>
        private ILifetimeScope _resolver;

         

        /// <summary>
        /// Lets IView consumers reach the WPF window without casting.
        /// </summary>
        public Window Window => this;

        /// <summary>
        /// Leaves the resolver null; ShowMessageBox still works, but ShowDialogBox needs a scope.
        /// </summary>
        public DorviVioWindow() : this(null) { }

        public DorviVioWindow(ILifetimeScope resolver)
        {
            this._resolver = resolver;
            // PreviewKeyDown tunnels from the window down before child controls handle the key, so
            // Escape is seen even when a focused control would consume it.
            this.PreviewKeyDown += new KeyEventHandler(DorviVioWindow_PreviewKeyDown);
            this.Loaded += DorviVioWindow_Loaded;
        }

        /// <summary>
        /// Defaults are MessageBoxEs.Title, an OK button, the Information icon and no default
        /// result.
        /// </summary>
        public MessageBoxResult ShowDialog(string message)
        {
            return ShowDialogBox(message, MessageBoxEs.Title,
            MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowDialog(string message, MessageBoxButton buttons)
        {
            return ShowDialogBox(message, MessageBoxEs.Title,
            buttons, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowDialog(string message, MessageBoxButton buttons, MessageBoxImage image)
        {
            return ShowDialogBox(message, MessageBoxEs.Title,
            buttons, image, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowDialog(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return ShowDialogBox(message, MessageBoxEs.Title,
            buttons, image, defaultResult, MessageBoxOptions.None);
        }

        /// <summary>
        /// These overloads mirror the ones above but take the caller's title instead of
        /// MessageBoxEs.Title.
        /// </summary>
        public MessageBoxResult ShowDialog(string message, string title)
        {
            return ShowDialogBox(message, title,
            MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowDialog(string message, string title, MessageBoxButton buttons)
        {
            return ShowDialogBox(message, title,
            buttons, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowDialog(string message, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            return ShowDialogBox(message, title,
            buttons, image, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowDialog(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return ShowDialogBox(message, title,
            buttons, image, defaultResult, MessageBoxOptions.None);
        }

        /// <summary>
        /// Only this message-only form uses the Information icon; the overloads that take buttons
        /// but no image default to MessageBoxImage.None.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string message)
        {
            return ShowMessageBox(message, MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons)
        {
            return ShowMessageBox(message, MessageBoxEs.Title, buttons, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image)
        {
            return ShowMessageBox(message, MessageBoxEs.Title, buttons, image, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return ShowMessageBox(message, MessageBoxEs.Title, buttons, image, defaultResult, MessageBoxOptions.None);
        }

        /// <summary>
        /// This is the only short overload that forwards options; the others pass
        /// MessageBoxOptions.None.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string message, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            return ShowMessageBox(message, MessageBoxEs.Title, buttons, image, defaultResult, options);
        }

        public MessageBoxResult ShowMessageBox(string message, string title)
        {
            return ShowMessageBox(message, title, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons)
        {
            return ShowMessageBox(message, title, buttons, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            return ShowMessageBox(message, title, buttons, image, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return ShowMessageBox(message, title, buttons, image, defaultResult, MessageBoxOptions.None);
        }

        /// <summary>
        /// Controller constructor parameters are matched by these names, so renaming one there
        /// breaks resolution. The options argument is not forwarded. Example: ShowDialog("Save?",
        /// MessageBoxButton.YesNo) arrives here with MessageBoxEs.Title, the Information icon and
        /// MessageBoxResult.None.
        /// </summary>
        public  MessageBoxResult ShowDialogBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            var viewController = _resolver.Resolve<CommonDialogController>(
                new Autofac.NamedParameter("title", title),
                new Autofac.NamedParameter("message", message),
                new Autofac.NamedParameter("buttons", buttons),
                new Autofac.NamedParameter("image", image),
                new Autofac.NamedParameter("defaultResult", defaultResult));

            // The window must be created before Owner can be set; an owned window stays above this
            // one and closes with it.
            var dlg = viewController.CreateWindow();
            dlg.Owner = this;
            // Blocks until the dialog is closed and returns the result reported by the controller.
            return viewController.ShowDialog();
        }

        public  MessageBoxResult ShowMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            // On the UI thread the box is shown directly.
            if (this.Dispatcher.CheckAccess())
            {
                return MessageBox.Show(this, message, title, buttons, image, defaultResult, options);
            }

            var result = MessageBoxResult.None;
            // Invoke is synchronous, so the calling thread waits until the user dismisses the box,
            // and result is assigned before it is returned.
            this.Dispatcher.Invoke(() =>
            {
                result = MessageBox.Show(this, message, title, buttons, image, defaultResult, options);
            });

            return result;
        }

        private void DorviVioWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Other keys pass through, and the event is never marked handled.
            if (e.Key == Key.Escape)
            {
                // Windows whose view model does not implement ICancelableViewModel never close on
                // Escape.
                var cancelableViewModel = this.DataContext as ICancelableViewModel;
                if (cancelableViewModel != null)
                {
                    if (cancelableViewModel.IsCanCancel())
                    {
                        this.Close();
                    }
                }
            }
        }

        private void DorviVioWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Listeners for WindowLoadedMessage on the default messenger receive this window.
            Messenger.Default.Send(new WindowLoadedMessage(this));
        }
    }
}
