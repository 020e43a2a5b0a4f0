/*
 * Registers sync trace types with Autofac: a new window controller per resolve, one shared
 * provider, and one service built with the container so its handlers are registered.
 */
using Autofac;
using DorviVio.Desktop.UI.Support.Provider;
using DorviVio.Desktop.UI.Support.Service;

namespace DorviVio.Desktop.UI.Support
{
    public class UiSupportModule 
        :Module
    {
        protected override void Load(Autofac.ContainerBuilder builder)
        {
            builder.RegisterType<WindowController.SyncTraceWindowController>();

            builder.RegisterType<SyncTraceDataProvider>().SingleInstance();
            builder.RegisterType<SyncTraceService>().SingleInstance().AutoActivate();
        }
    }
}
