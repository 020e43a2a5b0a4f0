/*
 * Extends the shared desktop window controller so that the window is exposed through
 * IWindowController and registered as the IView in the controller's container, its creation is
 * logged, and it is shown modally with the result read from a CommonDialogState data context.
 */
using Autofac;
using System.Windows;
using DorviVio.Desktop.UI.Core;
using PostSharp.Patterns.Diagnostics;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
using PostSharp.Patterns.Model;

namespace DorviVio.Windows.Explorer.WindowControllers
{
    public class WindowController<TWindow, TViewModel>: DorviVio.Desktop.UI.Core.WindowController.WindowController<TWindow, TViewModel>, IWindowController
        where TWindow : Window, IView
        where TViewModel : class
    {
        Window IWindowController.Window => Window;

        public WindowController(ILifetimeScope resolver) : base(resolver)
        {
        }

        [Log]
        public override Window CreateWindow()
        {
            return base.CreateWindow();
        }

        protected override void CreateIocContainer(ContainerBuilder builder)
        {
            base.CreateIocContainer(builder);

            // Any request for IView in this container is answered by resolving TWindow, so code
            // that asks for the view gets this controller's window type.
            builder.Register<IView>(c => c.Resolve<TWindow>());
        }


        public override MessageBoxResult ShowDialog()
        {
            // An already loaded window is brought to the front; a visible one is not shown again,
            // since ShowDialog throws on it.
            if (Window.IsLoaded)
            {
                Window.BringToUser();
                // A loaded but hidden window falls through and is shown modally again.
                if (Window.Visibility == Visibility.Visible)
                    return MessageBoxResult.None;
            }

            // The data context is read before ShowDialog, which blocks until the window closes;
            // any other data context gives None.
            var model = Window.DataContext as CommonDialogState;
            Window.ShowDialog();

            if (model != null)
            {
                return model.Result;
            }

            return MessageBoxResult.None;
        }
    }
}
