using DorviVio.Desktop.UI.Core.Commands;
using DorviVio.Desktop.UI.Core.ViewModels;
using DorviVio.Windows.Explorer.ViewModel.Settings;
using GalsaRio.Common;
using GalsaRio.Common.Extensions;
using GalsaRio.Common.Wpf.Extensions;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using System;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.ViewModel.Activation;

[NotifyPropertyChanged]
public class ActivationWindowState : UserSettingsUCState
{
    /// <summary>
    /// Left empty so this dialog sets up no providers of its own; logging is excluded for this
    /// no-op.
    /// </summary>
    [Log(AttributeExclude = true)]
    protected override void InitProviders()
    {

    }

    protected override async Task<bool> Save(object parameter)
    {
        return await base.Save(parameter);
    }

    protected override void Cancel(object obj)
    {            
        // Raised before the base cancel so the window is asked to close even if the base cancel
        // only resets state.
        CloseTrigger = true;
        base.Cancel(obj);
    }
}
