/*
 * View-model state for a dialog that applies document tags to files. The constructor builds the
 * file list either from already-selected FileItem objects or from plain file paths (which also
 * sets upload mode). It then resolves the apply command with this instance as its waitable view
 * model and loads tag categories from the sync service. Cancelling only raises CancelTrigger and
 * is never refused.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Autofac;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Commands.TagDocuments;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Sync.Services;
using PostSharp.Patterns.Model;
using PropertyChanged;
using Telerik.Windows.Controls;

namespace DorviVio.Windows.Explorer.ViewModel.TagDocuments;

[NotifyPropertyChanged]
[AddINotifyPropertyChangedInterface]
public class TagDocumentsWindowState : ICancelableViewModel, IWaitableViewModel
{
    private SyncCommonService syncCommonService;

    private StorageSoapHandler storageSoapHandler;

    public IView View { get; private set; }

    public List<FileItem> FileItems { get; set; }

    public bool IsUpload { get; set; }

    public List<TagCategoryItem> DocumentTagCategories { get; set; }

    public ICommand ApplyAllCommand { get; private set; }

    public ICommand CancelDialogCommand { get; private set; }

    public bool IsLoading { get; set; }

    /// <summary>
    /// Alias for IsLoading, so reading or setting either name uses the same flag.
    /// </summary>
    public bool IsLoadingFiles
    {
        get => IsLoading;
        set => IsLoading = value;
    }

    public bool IsNotLoading => !IsLoading;

    public bool IsNotSingleFileMode { get; set; }

    public bool OkTrigger { get; set; }

    public bool CancelTrigger { get; set; }

    public IEnumerable<int> DocumentTagsId { get; set; }

    public IEnumerable<int> ClearCategoriesId { get; set; }

    public TagDocumentsWindowState(IView view, IList<object> fileItems, IEnumerable<string> fileNames,
        SyncCommonService syncCommonService, StorageSoapHandler storageSoapHandler, ILifetimeScope resolver)
    {
        this.syncCommonService = syncCommonService;

        this.storageSoapHandler = storageSoapHandler;

        View = view;

        // fileItems wins when both are given; if both are null, FileItems stays null and IsUpload
        // stays false. Cast throws if any element is not a FileItem.
        if (fileItems != null)
        {
            FileItems = fileItems.Cast<FileItem>().ToList();
        }
        else if (fileNames != null)
        {
            FileItems = new List<FileItem>();
            // Only the name part of each path is kept, e.g. "docs\a.pdf" becomes "a.pdf".
            fileNames.Select(f => Path.GetFileName(f)).ToList().ForEach(f => { FileItems.Add(new FileItem(f)); });
            IsUpload = true;
        }

        // This instance is passed as IWaitableViewModel so the command works against this window's
        // state.
        ApplyAllCommand = resolver.Resolve<ApplyAllCommand>(new TypedParameter(typeof(IWaitableViewModel), this));

        CancelDialogCommand = new DelegateCommand(_ =>
        {
            CancelTrigger = true;
        });

        Initialize();
    }

    private void Initialize()
    {
        // If the service has no categories, DocumentTagCategories ends up null rather than an
        // empty list.
        DocumentTagCategories = syncCommonService.DocumentTagCategories?.ConvertAll(i => new TagCategoryItem(i));
    }

    public bool IsCanCancel()
    {
        return true;
    }
}
