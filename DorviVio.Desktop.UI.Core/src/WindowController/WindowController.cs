/*
 * Ties a window type to a view-model type. CreateWindow resolves both from a child Autofac scope,
 * sets the view model as DataContext and hooks the closing events, after which ShowWindow or
 * ShowDialog can display the window. IsSingleWindow makes closing merely hide the window and keeps
 * its scope for reuse, while IsSingleViewModel keeps the view model across closes. CreateWindow
 * fills Window, ViewModel and LifetimeScope and Window_Closed clears them, so CreateWindow must
 * run before any show call.
 */
using Autofac;
using DorviVio.Desktop.Core.Interface;
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using MessageBox = System.Windows.MessageBox;

namespace DorviVio.Desktop.UI.Core.WindowController
{
    public class WindowController<TWindow, TViewModel> : IWindowController
        where TWindow : Window
        where TViewModel : class
    {
        private ILogger<WindowController<TWindow, TViewModel>> _logger;
        /// <summary>
        /// This is the parent scope. Each window's child scope is begun from it, and a single view
        /// model without a single window is resolved from it directly.
        /// </summary>
        private ILifetimeScope _resolver;

        protected ILifetimeScope LifetimeScope { get; private set; }

        protected TWindow Window { get; private set; }

        protected TViewModel ViewModel { get; private set; }

        protected bool IsSingleWindow { get; set; } = false;

        protected bool IsSingleViewModel { get; set; } = false;

        Window IWindowController.Window => (Window)this.Window;

        public WindowController(ILifetimeScope resolver)
        {
            this._resolver = resolver;
            _logger = resolver.Resolve<ILogger<WindowController<TWindow, TViewModel>>>();
        }

        public virtual Window CreateWindow()
        {
            TWindow window = default(TWindow);
            TViewModel viewModel = default(TViewModel);

            ILifetimeScope scope = LifetimeScope;
            if (scope == null)
            {
                // The new child scope registers TWindow and TViewModel as single instances, so
                // repeated resolves within one scope return the same objects.
                scope = this._resolver.BeginLifetimeScope(CreateIocContainer);
            }

            window = ResolveWindow(scope);
            viewModel = ResolveViewModel(scope);

            LifetimeScope = scope;
            Window = window;
            ViewModel = viewModel;
            Window.DataContext = ViewModel;
            Window.Closed += Window_Closed;
            Window.Closing += Window_Closing;
            InitializeWindow();
            return Window;
        }

        protected virtual TWindow ResolveWindow(ILifetimeScope scope)
        {
            TWindow window = Window;
            try
            {
                if (window == null)
                {
                    window = scope.Resolve<TWindow>();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
                throw;
            }
            return window;
        }

        protected virtual TViewModel ResolveViewModel(ILifetimeScope scope)
        {
            TViewModel viewModel = ViewModel;
            try
            {
                if (viewModel == null)
                {
                    // A view model that is kept across closes, but whose window is rebuilt, comes
                    // from the parent scope so it outlives the child scope disposed on close.
                    if (IsSingleViewModel && !IsSingleWindow)
                    {
                        viewModel = this._resolver.Resolve<TViewModel>();
                    }
                    else
                    {
                        viewModel = scope.Resolve<TViewModel>();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
                throw;
            }
            return viewModel;
        }

        protected virtual void InitializeWindow()
        {
            // This step is skipped when Title is data-bound. For example, an empty Title with
            // AppName "Viewer" and InstanceName "B" gives "Viewer (B)", and a Title of "Log" gives
            // "Log (B)".
            if (BindingOperations.GetBinding(Window, System.Windows.Window.TitleProperty) is null)
            {
                var appInfoProvider = LifetimeScope.Resolve<IApplicationInfoProvider>();
                if (!string.IsNullOrEmpty(appInfoProvider.InstanceName))
                {
                    if (string.IsNullOrEmpty(Window.Title))
                        Window.Title = appInfoProvider.AppName;
                    Window.Title += $" ({appInfoProvider.InstanceName})";
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling for a single window keeps it and its scope alive, with hiding standing in
            // for closing.
            e.Cancel = IsSingleWindow;
            if (e.Cancel)
            {
                Window.Hide();
            }
        }

        /// <summary>
        /// Handlers are detached and references cleared before the child scope is disposed.
        /// </summary>
        protected virtual void Window_Closed(object sender, EventArgs e)
        {
            if (!IsSingleWindow)
            {
                Window.Closed -= Window_Closed;
                Window.Closing -= Window_Closing;
                Window = default(TWindow);
            }

            if (!IsSingleViewModel)
            {
                ViewModel = default(TViewModel);
            }

            if (!IsSingleWindow)
            {
                LifetimeScope?.Dispose();
                LifetimeScope = null;
            }
        }

        protected virtual void CreateIocContainer(ContainerBuilder builder)
        {
            // SingleInstance applies only within this child container, giving one window and one
            // view model per scope.
            builder.RegisterType<TWindow>().SingleInstance();
            builder.RegisterType<TViewModel>().SingleInstance();
        }

        public virtual void ShowWindow()
        {
            ShowWindow(false);
        }
        public virtual void ShowWindow(bool isModal = false)
        {
            // A window that is already loaded is only re-shown and raised, so isModal matters only
            // on the first show.
            if (Window.IsLoaded)
            {
                if (Window.Visibility != Visibility.Visible) Window.Show();
                Window.BringToUser();
            }
            else
            {
                if (isModal) Window.ShowDialog();
                else Window.Show();
            }
        }

        public virtual MessageBoxResult ShowDialog()
        {
            // Returns None without blocking when the window is already open and visible. Otherwise
            // the dialog result maps null to None, false to No and true to Yes.
            if (Window.IsLoaded && Window.Visibility == Visibility.Visible)
            {
                Window.BringToUser();
                return MessageBoxResult.None;
            }
            if (Window.IsLoaded) Window.BringToUser();
            var result = Window.ShowDialog();
            if (result is null) return MessageBoxResult.None;
            else if (result.Value == false) return MessageBoxResult.No;
            else return MessageBoxResult.Yes;
        }
    }
}
