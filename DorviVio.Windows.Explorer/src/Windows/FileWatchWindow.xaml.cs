/*
 * Builds the Watch Changes window around its own child Autofac lifetime scope. The constructor
 * opens that scope with the window registered as IView, resolves the view model from it with the
 * selected file items, and binds the grid to the view model's WatchActions. The scope stays open
 * while the window is open and is disposed when it closes.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autofac;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.ViewModel.FileWatch;

#endregion

namespace DorviVio.Windows.Explorer.Windows;

/// <summary>
/// Interaction logic for the Watch Changes window.
/// </summary>
public partial class FileWatchWindow : DorviVioWindow
{
    #region Fields

    ILifetimeScope lifetimeScope;

    #endregion

    #region Properties

    public FileWatchWindowState ViewModel => DataContext as FileWatchWindowState;

    #endregion

    #region CTR

    public FileWatchWindow(
        IList<object> fileItems,
        ILifetimeScope resolver) : base(resolver)
    {
        InitializeComponent();

        Closed += FileWatchWindow_Closed;

        // Inside this child scope, any request for IView resolves to this window instance.
        lifetimeScope = resolver.BeginLifetimeScope(CreateIocContainer);

        // The TypedParameter hands fileItems to the view model's constructor parameter of type
        // IList<object>.
        DataContext = lifetimeScope.Resolve<FileWatchWindowState>(new TypedParameter(typeof(IList<object>), fileItems));

        dgWatchActions.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("WatchActions"));
    }

    void CreateIocContainer(ContainerBuilder builder)
    {
        builder.RegisterInstance(this).As<IView>();
    }

    void FileWatchWindow_Closed(object sender, EventArgs e)
    {
        // Disposing the scope also releases the disposable components that were resolved from it.
        // The field is then nulled.
        lifetimeScope.Dispose();
        lifetimeScope = null;
    }

    #endregion
}
