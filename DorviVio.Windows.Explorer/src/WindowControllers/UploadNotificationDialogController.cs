/*
 * Supplies the upload notification dialog's view model by having the Autofac lifetime scope build
 * it from the message and footer captured at construction.
 */
using Autofac;
using DorviVio.Windows.Explorer.ViewModel.CommonDialog;
using DorviVio.Windows.Explorer.Windows;

namespace DorviVio.Windows.Explorer.WindowControllers
{
    public class UploadNotificationDialogController : WindowController<UploadNotificationDialog, UploadNotificationDialogState>
    {
        private string message;
        private string footer;

        public UploadNotificationDialogController(ILifetimeScope resolver, string message, string footer) : base(resolver)
        {
            this.message = message;
            this.footer = footer;
        }

        protected override UploadNotificationDialogState ResolveViewModel(ILifetimeScope scope)
        {
            // Autofac matches each NamedParameter to the constructor parameter with that exact
            // name, so renaming the view model's parameters breaks resolution.
            return scope.Resolve<UploadNotificationDialogState>(new NamedParameter("message", (object)this.message), new NamedParameter("footer", (object)this.footer));
        }
    }
}
