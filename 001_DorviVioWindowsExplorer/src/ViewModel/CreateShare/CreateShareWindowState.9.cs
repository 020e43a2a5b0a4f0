using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Desktop.Core.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Preview.Common.Interfaces;
using Microsoft.Office.Interop.Excel;
using DorviVio.Desktop.UI.Core.Helpers;
using DorviVio.Windows.Common;
using PostSharp.Patterns.Model;
using System.ComponentModel;
using System.Net.Mail;
using System.Windows;
using GalsaRio.Common.Helpers;
using System.Windows.Input;
using DorviVio.Desktop.ApiClient.ExtensionMethods;
using Aviad.WPF.Core.Commands;
using DorviVio.Desktop.ApiClient.OpenApi.Models;
using PostSharp.Patterns.Contracts;
using ApiException = DorviVio.Desktop.ApiClient.ApiException;
using DorviVio.Desktop.UI.Support.Interfaces;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    public partial class CreateShareWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel, ICancelableEditViewModel
    {
        private WidgetsState _widgetState { get; }
        private CreateShareWindowMode _mode { get; set; }

        private ObservableCollection<StorageItem> _files { get; set; } = new ObservableCollection<StorageItem>();

        /// <summary>
        /// These private members are initialised separately from the public properties of the same
        /// name, so a new instance holds two distinct collections and two distinct option objects.
        /// </summary>
        private ObservableCollection<ShareRecipientItem> _recipients { get; set; } = new ObservableCollection<ShareRecipientItem>();
        private ShareOptionsItem _shareOptions { get; set; } = new ShareOptionsItem();
        private UserItem _selectedUser { get; set; }

        /// <summary>
        /// Starts empty rather than null, so comparing it with Recipients needs no null check
        /// before any recipients have been loaded.
        /// </summary>
        private List<ShareRecipientItem> _originalRecipients { get; set; } = new List<ShareRecipientItem>();

        /// <summary>
        /// Both change flags are independent settable values, so turning tracking off leaves
        /// HasChanges unchanged.
        /// </summary>
        public bool IsTrackingChanges { get; set; }
        public bool HasChanges { get; set; }

        public bool HasFilesErrors { get; set; }


        public bool HasShareOptionsErrors { get; set; }
        public bool HasRecipientErrors { get; set; }

        /// <summary>
        /// Plain settable flag; nothing in the properties here derives it from the three narrower
        /// error flags.
        /// </summary>
        public bool HasErrors { get; set; }

        public bool IsSaving { get; set; }
        public bool IsSent { get; set; }
        public bool IsCanceling { get; set; }


        public bool HasBeenSaved { get; set; }

        public CreateShareWindowMode Mode { get; set; }

        /// <summary>
        /// Starts as an empty collection, but the public setter can replace it with any value,
        /// including null.
        /// </summary>
        public ObservableCollection<StorageItem> Files { get; set; } = new ObservableCollection<StorageItem>();

        public ObservableCollection<ShareRecipientItem> Recipients { get; set; } = new ObservableCollection<ShareRecipientItem>();
        public ShareOptionsItem ShareOptions { get; set; } = new ShareOptionsItem();


        public ICommand ResendEmailCommand{ get; private set; }
        public ICommand RemoveRecipientCommand{ get; private set; }
        /// <summary>
        /// Unlike the other commands, this one has a public setter, so code outside the class can
        /// replace it.
        /// </summary>
        public ICommand SelectedUsersChanged{ get; set; }
        public ICommand LoadedCommand { get; private set; }
        public ICommand UnloadedCommand { get; private set; }
        public ICommand AddRecipientCommand { get; private set; }
       
    }
}
