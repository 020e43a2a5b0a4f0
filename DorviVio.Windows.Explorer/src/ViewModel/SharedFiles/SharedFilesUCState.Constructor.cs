/*
 * Sets up the shared files view state: it keeps the injected services and parent window state,
 * sets default list and sort modes, starts with an empty item collection, and builds every command
 * the view binds to. Commands come from three sources: handlers on this class, instances resolved
 * from the Autofac scope with typed parameters, and instances borrowed from the parent. It then
 * subscribes to login feature changes and asks for the current features at once. The reminder
 * handler sends its server request on a worker thread.
 */
using Autofac;
using CommunityToolkit.Mvvm.Input;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Messages;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Commands.Main;
using DorviVio.Windows.Explorer.Commands.SharedFiles;
using DorviVio.Windows.Explorer.Exceptions;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Tasks.SharedFiles;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GongSolutions.Wpf.DragDrop;
using GalsaRio.Common;
using GalsaRio.Common.Wpf;
using GalsaRio.Log;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles;

public partial class SharedFilesUCState : INotifyPropertyChanged
{     
    public SharedFilesUCState(
        ILifetimeScope resolver,
        IApiVersionProvider apiVersionProvider,
        SharedFilesLoaderFactory sharedFilesLoaderFactory,
        IMessenger messenger,
        MainWindowState viewModel)
    {
        _apiVersionProvider             = apiVersionProvider;
        _sharedFilesLoaderFactory       = sharedFilesLoaderFactory;
         
        ParentIcon                      = sSharedFilesParentItemIcon;
        parentViewModel                 = viewModel;
        SelectedFiles                   = new List<Object>();
        FilesViewMode                   = FilesViewMode.ListMode;
        FilesSortMode                   = new SharedFilesSortMode();

        SharedFiles                     = new ObservableCollection<SharedFileItem>();
        // RelayCommand<T> handlers receive the bound parameter already typed, such as a
        // SharedFileItem or FilesViewMode; DelegateCommand handlers receive a plain object.
        FileMouseLeftDoubleClickCommand = new RelayCommand<SharedFileItem>(FileDoubleClickExecute);
        SelectedFilesChangedCommand     = new DelegateCommand(SelectedFilesChangedExecute);
        SelectedFileChangedCommand      = new DelegateCommand(SelectedFileChanged);
        GotoFolderCommand               = new DelegateCommand(GotoFolderExecute);
        ChangeFilesViewModeCommand      = new RelayCommand<FilesViewMode>(ChangeFilesViewMode);
        ChangeFilesSortModeCommand      = new DelegateCommand(ChangeFilesSortMode);

        // These two are built directly around the parent window state rather than resolved from
        // the container.
        RemovePermissionCommand         = new RemovePermissionCommand(parentViewModel);
        DownloadSharedFilesCommand      = new RelayCommand<SharedFileItem>(DownloadSharedFilesExecute);
        RemoveShareCommand              = new RemoveShareCommand(parentViewModel);
        ExpandGroupChangedCommand       = new DelegateCommand(ExpandGroupChangedExecute);
        SendApproveReminderCommand      = new DelegateCommand(ResendApproveReminderCommandHandler);
        // The same EditFileRequestCommand type is resolved three times; each instance gets the
        // parent's View as IView, and only the CreateShareWindowMode value (Create, Edit or
        // RevokeFR) sets them apart.
        CreateFileRequestCommand        = resolver.Resolve<EditFileRequestCommand>(
            new TypedParameter(typeof(IView), parentViewModel.View), 
            new TypedParameter(typeof(CreateShareWindowMode), CreateShareWindowMode.Create));
        
        EditFileRequestCommand          = resolver.Resolve<EditFileRequestCommand>(
            new TypedParameter(typeof(IView), parentViewModel.View), 
            new TypedParameter(typeof(CreateShareWindowMode), CreateShareWindowMode.Edit));
        
        RevokeFileRequestCommand = resolver.Resolve<EditFileRequestCommand>(
            new TypedParameter(typeof(IView), parentViewModel.View),
            new TypedParameter(typeof(CreateShareWindowMode), CreateShareWindowMode.RevokeFR));
        
        ShowManagePermissionsCommand = resolver.Resolve<ShowManagePermissionsCommand>(new TypedParameter(typeof(IWaitableFilesViewModel), parentViewModel));
        
        // DownloadSharedFilesCommand is resolved three times against the given view model; the
        // Open and Preview instances add a FileActivityAction, while this one passes none.
        DownloadSharedFileCommand    = resolver.Resolve<DownloadSharedFilesCommand>(new TypedParameter(typeof(IWaitableViewModel), viewModel));
        
        OpenSharedFileCommand        = resolver.Resolve<DownloadSharedFilesCommand>(
            new TypedParameter(typeof(IWaitableViewModel), viewModel), 
            new TypedParameter(typeof(FileActivityAction), FileActivityAction.Open));
        
        PreviewSharedFileCommand = resolver.Resolve<DownloadSharedFilesCommand>(
            new TypedParameter(typeof(IWaitableViewModel), viewModel),
            new TypedParameter(typeof(FileActivityAction), FileActivityAction.Preview));

        // The file requests panel downloads through its own command.
        DownloadRequestedFilesCommand = new DownloadRequestedFilesCommand();
        
        // These reuse the parent's command instances, so invoking them here runs the same handlers
        // as the main window; the null-conditional leaves them null when no parent is given.
        OpenFileLocationCommand = parentViewModel?.OpenFileLocationCommand;
        EditShareCommand        = parentViewModel?.EditShareCommand;
        CopyCommand             = parentViewModel?.ClipboardCopyFromStorageCommand;
        
        // Registering for changes and then sending GetLoginFeaturesMessage with the same handler
        // as its callback lets the handler see both the current features and later updates.
        messenger.Register<LoginFeaturesChangedMessage>(this, LoginFeaturesChangedMessageHandler);
        messenger.Send(new GetLoginFeaturesMessage(LoginFeaturesChangedMessageHandler));
    }
    
    /// <summary>
    /// The SOAP call runs through Task.Run so the UI thread stays free. The command parameter is
    /// cast to SharedFileItem, and its ShareId must parse as an int: "42" becomes the one-element
    /// array {42}.
    /// </summary>
    private async void ResendApproveReminderCommandHandler(object obj)
    {
        var item = obj as SharedFileItem;
        await Task.Run(() => WorkflowsSoapHandler.Instance.ResendApprovalRequest(new[] { int.Parse(item.ShareId) }));
    }
}
