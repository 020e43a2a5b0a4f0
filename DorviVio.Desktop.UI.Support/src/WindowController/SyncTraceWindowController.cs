/*
 * Window controller for one drive's trace window, pairing SyncTraceWindow with SyncTraceViewModel
 * through the shared base class. It keeps the DriveEntity it was resolved with and registers that
 * instance after the base registrations, which lets the view model filter updates to this drive's
 * Id.
 */
namespace DorviVio.Desktop.UI.Support.WindowController
{
    using Autofac;
    using DorviVio.Desktop.UI.Core.WindowController;
    using DorviVio.Desktop.UI.Support.Entity;
    using DorviVio.Desktop.UI.Support.ViewModel;
    using DorviVio.Desktop.UI.Support.Window;
    
    public class SyncTraceWindowController
        : Core.WindowController.WindowController<SyncTraceWindow, SyncTraceViewModel>
    {
        public DriveEntity Drive { get; }

        public SyncTraceWindowController(ILifetimeScope resolver, DriveEntity drive) : base(resolver)
        {
            Drive = drive;
        }

        /// <summary>
        /// The view model of the window is given the window's drive.
        /// </summary>
        protected override void CreateIocContainer(ContainerBuilder builder)
        {
            base.CreateIocContainer(builder);
            builder.RegisterInstance(Drive);
        }

        
    }
}
