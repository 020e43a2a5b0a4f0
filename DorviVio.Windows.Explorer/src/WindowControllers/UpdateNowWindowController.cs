/*
 * Keeps an UpdateInfo from construction and supplies it to the UpdateNowWindowState view model
 * that the lifetime scope resolves for an UpdateNowWindow.
 */
using Autofac;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.UpdateNow;
using DorviVio.Windows.Explorer.Windows;
using DorviVio.Windows.FileActivity.ViewModel.Update;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.WindowControllers
{
    public class UpdateNowWindowController : WindowController<UpdateNowWindow, UpdateNowWindowState>
    {
        private UpdateInfo _updateInfo;

        public UpdateNowWindowController(ILifetimeScope resolver, UpdateInfo updateInfo)
            : base(resolver)
        {
            _updateInfo = updateInfo;
        }

        protected override UpdateNowWindowState ResolveViewModel(ILifetimeScope scope)
        {
            // TypedParameter matches by type rather than by name, so any UpdateInfo constructor
            // parameter gets this value whatever it is called.
            return scope.Resolve<UpdateNowWindowState>(new TypedParameter(typeof(UpdateInfo), _updateInfo));
        }
    }
}
