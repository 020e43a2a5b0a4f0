/*
 * Builds the monitor activity window's state through Autofac, passing along the watch item given
 * to this controller at construction.
 */
namespace DorviVio.Windows.Explorer.WindowControllers;

using Autofac;
using Windows;
using ViewModel.QuickAccess;

/// <summary>
/// Controls the lifetime of the monitor activity window.
/// </summary>
public class MonitorActivityWindowController : WindowController<MonitorActivityWindow, MonitorActivityWindowState>
{
    private WatchesItemEx _selectedItem;
    public MonitorActivityWindowController(ILifetimeScope resolver, WatchesItemEx selectedItem)
        : base(resolver)
    {
        _selectedItem = selectedItem;
    }

    protected override MonitorActivityWindowState ResolveViewModel(ILifetimeScope scope)
    {
        // The TypedParameter makes Autofac fill any WatchesItemEx constructor parameter of the
        // state with the stored item, instead of resolving one from the scope.
        return scope.Resolve<MonitorActivityWindowState>(new TypedParameter(typeof(WatchesItemEx), _selectedItem));
    }
}
