/*
 * Holds the share window's state as plain auto-properties with no logic of their own. These are
 * the current mode and selected user, whether changes are tracked or present, separate error flags
 * for files, share options and recipients, and progress flags for saving, sending, canceling and
 * having saved. Every bool here starts false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Preview.Common.Interfaces;
using Microsoft.Office.Interop.Excel;
using DorviVio.Windows.Common;
using PostSharp.Patterns.Model;
using System.ComponentModel;
using System.Net.Mail;
using System.Windows;
using GalsaRio.Common.Helpers;
using System.Windows.Input;
using ApiException = DorviVio.Desktop.ApiClient.ApiException;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
    public partial class CreateShareWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel, ICancelableEditViewModel
    {
        private CreateShareWindowMode _mode { get; set; }


        private UserItem _selectedUser { get; set; }


        public bool IsTrackingChanges { get; set; }
        public bool HasChanges { get; set; }

        /// <summary>
        /// Errors are kept per section, so one section's flag can change without touching the other
        /// two.
        /// </summary>
        public bool HasFilesErrors { get; set; }


        public bool HasShareOptionsErrors { get; set; }
        public bool HasRecipientErrors { get; set; }


        public bool IsSaving { get; set; }
        public bool IsSent { get; set; }
        public bool IsCanceling { get; set; }


        public bool HasBeenSaved { get; set; }





       
    }
}
