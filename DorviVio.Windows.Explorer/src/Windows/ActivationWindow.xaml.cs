/*
 * Builds the activation window: after loading its XAML it opens a child Autofac lifetime scope
 * where the window itself is registered as IView and its user-settings control as both password
 * suppliers. It then resolves ActivationWindowState from that scope as the control's data context.
 * The scope lives exactly as long as the window and is disposed when it closes.
 */
using Autofac;
using Autofac.Core;
using DorviVio.Windows.Common.Wpf.Messages;
using DorviVio.Windows.Explorer.Controls;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.Activation;
using DorviVio.Windows.Explorer.WindowControllers;
using GalsaRio.Common.Wpf.Interfaces;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorviVio.Windows.Explorer.Windows
{
    public partial class ActivationWindow : DorviVioWindow
    {
        private static Logger Logger = LogManager.GetCurrentClassLogger();

        private ILifetimeScope lifetimeScope;


        

        public ActivationWindow(ILifetimeScope resolver, string instanceName)
        {
            try
            {
                InitializeComponent();
                // Subscribed before the scope exists so that the scope created below is always
                // released on close.
                this.Closed += ActivationWindow_Closed;

                if (!string.IsNullOrEmpty(instanceName)) 
                {
                    // Appends the instance name to the title from XAML, e.g. "Main" yields
                    // "<title> (Main)"; null or empty leaves it unchanged.
                    this.Title += $" ({instanceName})";
                }

                // The registrations in CreateIocContainer apply only inside this child scope, so
                // components resolved from it receive this window and its control.
                lifetimeScope = resolver.BeginLifetimeScope(CreateIocContainer);

                // Must come after BeginLifetimeScope, since the state depends on the registrations
                // made there.
                this.ucActivationUserSettings.DataContext = lifetimeScope.Resolve<ActivationWindowState>();
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        private void CreateIocContainer(ContainerBuilder builder)
        {
            try
            {
                builder.RegisterInstance(this).As<IView>();
                // One control instance serves both supplier interfaces.
                builder.RegisterInstance(this.ucActivationUserSettings).As<IPasswordSupplier>()
                    .As<IProxyPasswordSupplier>();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void ActivationWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                // Disposing the scope also disposes the disposable components it created, such as
                // the resolved state.
                lifetimeScope.Dispose(); lifetimeScope = null;
            }
            catch (System.Exception)
            {

                throw;
            }

        }
    }
}
