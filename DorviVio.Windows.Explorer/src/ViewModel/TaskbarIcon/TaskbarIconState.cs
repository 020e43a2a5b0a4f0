/*
 * Holds the bindable state behind a taskbar icon: sync and diagnostics flags, a conflict count and
 * the commands the icon's menu can invoke. The commands are resolved once from an Autofac lifetime
 * scope when the object is built, and the flags are set from outside.
 */
using System.Windows.Input;
using Autofac;
using DorviVio.Windows.Explorer.Commands.App;
using DorviVio.Windows.Explorer.Commands.Main;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.TaskbarIcon;

/// <summary>
/// Both attributes weave change notification into the auto-properties, so plain assignments update
/// bindings without hand-written notification code.
/// </summary>
[NotifyPropertyChanged]
[AddINotifyPropertyChangedInterface]
public class TaskbarIconState
{
    public bool IsDiagnostics { get; set; }

    public bool IsInitialized { get; set; }

    public bool IsDesktopSyncEnabled { get; set; }

    public bool IsSyncEnabled { get; set; }

    /// <summary>
    /// Computed on each read, so it can never disagree with IsSyncEnabled.
    /// </summary>
    public bool IsSyncDisabled => !IsSyncEnabled;

    public bool IsSyncing { get; set; }

    public bool IsNotSyncing => !IsSyncing;

    public int ConflictsCount { get; set; }

    /// <summary>
    /// Private setters: the constructor assigns each command once.
    /// </summary>
    public ICommand ForceSyncAllEmptyFoldersCommand { get; private set; }

    public ICommand SyncNowCommand { get; private set; }
    
    public ICommand PauseSyncCommand { get; private set; }

    public ICommand ResumeSyncCommand { get; private set; }
    
    public ICommand ShowSettingsCommand { get; private set; }

    public ICommand NewMainWindowCommand { get; private set; }

    public ICommand ExitCommand { get; private set; }

    public TaskbarIconState(ILifetimeScope resolver, IMessenger messenger)
    {
        // Autofac's Resolve throws if a command type is not registered in the scope.
        this.ForceSyncAllEmptyFoldersCommand = resolver.Resolve<ForceSyncAllEmptyFoldersCommand>();
        this.SyncNowCommand = resolver.Resolve<SyncNowCommand>();
        this.PauseSyncCommand = resolver.Resolve<PauseSyncCommand>();
        this.ResumeSyncCommand = resolver.Resolve<ResumeSyncCommand>();
        this.ShowSettingsCommand = resolver.Resolve<ShowSettingsCommand>();
        this.ExitCommand = resolver.Resolve<ExitCommand>();

        // Resolved as the concrete type so ShowExisting can be set before it is exposed as a plain
        // ICommand.
        var newMainWindowCommand = resolver.Resolve<NewMainWindowCommand>();
        newMainWindowCommand.ShowExisting = true;
        this.NewMainWindowCommand = newMainWindowCommand;
    }
}
