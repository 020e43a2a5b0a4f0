/*
 * Holds the private state of a view model for a share's permissions: text, dates, status flags, a
 * byte count, tag categories, the user list and the commands it binds to. As a partial class,
 * these fields join the other declarations of ManagePermissionsWindowState when compiled.
 * PostSharp's [NotifyPropertyChanged] weaves change notification into the class's properties.
 */
using DorviVio.Windows.Explorer.Interfaces;
using PostSharp.Patterns.Model;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using DorviVio.Windows.Explorer.ViewModel.TagDocuments;

namespace DorviVio.Windows.Explorer.ViewModel.ManagePermissions
{
    [NotifyPropertyChanged]
    public partial class ManagePermissionsWindowState : INotifyDataErrorInfo, ICancelableViewModel
    {
        private string Title;
        private DateTime CreatedDate;
        private DateTime ModifiedDate;
        /// <summary>
        /// Nullable, so an unset expiry stays distinct from any real date.
        /// </summary>
        private DateTime? ExpiresOn;
        /// <summary>
        /// Nullable, so having no index differs from index 0.
        /// </summary>
        private int? SelectedIndex;
        private bool IsBusy2;
        private bool IsLoading2;
        private bool IsDirty2;
        private bool IsReadOnly2;
        private bool IsEnabled2;
        /// <summary>
        /// A long holds sizes beyond int's limit of about 2.1 billion.
        /// </summary>
        private long ByteCount;
        private string ShareUrl;
        private List<TagCategoryItem> TagCategories;
        private bool IsAllSelected;
        private bool CanSave;
        private ICommand AddUserCommand;
        private ICommand RemoveUserCommand;
        private ICommand SearchCommand;
        private ICommand SaveCommand;
        private ICommand CancelCommand;
        private ICommand ClearRecipientCommand;
        private ICommand ApplyCommand;
        private ICommand DeleteCommand;
        private ICommand RefreshCommand;
        private ICommand ShowTagsCommand;
        private bool IsRecipientSelected;
        private bool IsSearching2;
        private bool IsPublic;
        private bool AllowEdit;
        private bool AllowDelete;
        /// <summary>
        /// Reads as Guid.Empty until assigned.
        /// </summary>
        private Guid ShareId;

        // Held by ManagePermissionsWindowState.PostSharpGlue.cs (PostSharp-woven glue, left out of the build).
        protected bool hasErrors;
        /// <summary>
        /// Its type matches the ErrorsChanged event that INotifyDataErrorInfo requires.
        /// </summary>
        private EventHandler<DataErrorsChangedEventArgs> errorsChangedHandler;
        /// <summary>
        /// Having no access modifier, this property is private; ObservableCollection raises change
        /// events when items are added or removed.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<UserItem> Users { get; set; }
    }
}
