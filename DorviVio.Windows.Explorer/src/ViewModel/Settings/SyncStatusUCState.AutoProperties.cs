/*
 * Holds the bindable state of a sync status settings view: a collection of storage roots, the
 * selected storage and five commands. Every setter is private, so only the class itself assigns
 * them. The PostSharp NotifyPropertyChanged aspect raises change notifications when they are
 * reassigned.
 */
using System.Collections.ObjectModel;
using DorviVio.Windows.Common.Services;
using PostSharp.Patterns.Model;
using DorviVio.Desktop.Core.Util;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.FileActivity.View;
using System.Media;
using System.Windows.Threading;
using DorviVio.Desktop.Core.Db.Dao;
using DorviVio.Windows.FileActivity.Util;
using GongSolutions.Wpf.DragDrop.Utilities;
using DorviVio.Desktop.Core.Db.Model.Local;
using System.Windows.Input;
using DorviVio.Desktop.Core.Api;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
    [NotifyPropertyChanged]
    public partial class SyncStatusUCState
    {
        /// <summary>
        /// Set in the field initializer, so it is available before any constructor body runs.
        /// </summary>
        private CommonService _commonService { get; set; } = ServiceHelper.Get<CommonService>();

        /// <summary>
        /// Created eagerly, so it is never null at binding time. Bound views track additions and
        /// removals through the collection's own change events.
        /// </summary>
        public ObservableCollection<RootItem> StoragesList { get; private set; } = new ObservableCollection<RootItem>();
        /// <summary>
        /// Stays null until the class assigns it.
        /// </summary>
        public RootItem CurrentStorage { get; private set; }

        public ICommand CancelCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand StartSyncCommand { get; private set; }
        public ICommand FullSyncCommand { get; private set; }
        public ICommand StopSyncCommand { get; private set; }
    }
}
