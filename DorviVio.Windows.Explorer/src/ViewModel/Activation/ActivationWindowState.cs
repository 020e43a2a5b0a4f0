/*
 * The activation window's state, which reuses the user settings state's sign-in and settings logic
 * and adds closing behavior. It skips the base provider setup by overriding it with an empty body.
 * It sets CloseTrigger after a save that reports success, and on cancel. A failed save leaves the
 * window open so the user can try again.
 */
using DorviVio.Windows.Explorer.ViewModel.Settings;
using GalsaRio.Common;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Autofac;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.LocalStore;
using DorviVio.Windows.Sync.Interfaces;
using DorviVio.Windows.Sync.Services;
using GalsaRio.Common.ActiveDirectory;
using GalsaRio.Common.Helpers.DeviceId;
using GalsaRio.Common.Services;
using GalsaRio.Common.Wpf.Interfaces;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.Explorer.ViewModel.Activation;

/// <summary>
/// Both attributes add property-change notification, so setting CloseTrigger raises a change event
/// for bindings.
/// </summary>
[NotifyPropertyChanged]
[AddINotifyPropertyChangedInterface]
public class ActivationWindowState : UserSettingsUCState
{
    /// <summary>
    /// Takes what the user settings state takes (the container resolves both the same way).
    /// </summary>
    public ActivationWindowState(IView view, IApplication application, Dispatcher dispatcher, IPasswordSupplier passwordSupplier, IProxyPasswordSupplier proxyPasswordSupplier,
        IFileActivityHandler fileActivityHandler, ShareSoapHandler shareSoapHandler, CommonService commonService, SyncProvisionService syncProvisionService,
        ADConnectionValidator adConnectionValidator, IDbContextHelper dbContextHelper, DeviceIdHelper deviceIdHelper, NetworkStatusService networkStatusService,
        DorviVio.Windows.Common.SoapManager soapManager, IMessenger messenger, ILifetimeScope resolver)
        : base(view, application, dispatcher, passwordSupplier, proxyPasswordSupplier, fileActivityHandler, shareSoapHandler, commonService, syncProvisionService,
              adConnectionValidator, dbContextHelper, deviceIdHelper, networkStatusService, soapManager, messenger, resolver)
    {
    }

    /// <summary>
    /// Excludes this empty override from the PostSharp logging aspect.
    /// </summary>
    [Log(AttributeExclude = true)]
    protected override void InitProviders()
    {

    }

    /// <summary>
    /// A stored sign-in closes the activation window; ApplicationInitHandler then finds the app
    /// configured and goes on to the main window.
    /// </summary>
    protected override async Task<bool> Save(object parameter)
    {
        var saved = await base.Save(parameter);
        // Only a save that returns true sets CloseTrigger.
        if (saved)
            CloseTrigger = true;
        return saved;
    }

    protected override void Cancel(object obj)
    {            
        // The trigger is set before the base cancel runs, so it stays set even if base.Cancel
        // throws.
        CloseTrigger = true;
        base.Cancel(obj);
    }
}
