/*
 * A folder item for the recycle bin, titled "Recycle Bin", that turns off sharing, permission
 * display, overlay icon updates and syncing by overriding the base FolderItem members. It keeps no
 * state of its own, and IsRecycleBinRoot always reports true.
 */
using System.Threading.Tasks;
using System.Windows;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Messages;
using GalaSoft.MvvmLight.Messaging;
using PostSharp.Patterns.Model;
using PropertyChanged;
using GalsaRio.Log;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class RecycleBinRootItem :
        FolderItem
    {
        #region Fields

        private const string TITLE = "Recycle Bin";

        #endregion

        #region Constructors

        public RecycleBinRootItem() : base(TITLE)
        {
        }

        #endregion

        #region Properties
        public override bool IsCanShareFolder => false;

        public override bool IsCanShowPermissions => false;

        public override bool IsCanShareOrShowPermissions => false;

        public bool IsRecycleBinRoot => true;
        #endregion

        #region Methods
        /// <summary>
        /// Does no work and returns a task that is already complete, so callers that await it (with
        /// or without recursion) carry on at once.
        /// </summary>
        public override Task UpdateOverlayIcon(bool recursive = false)
        {
            return Task.Delay(0);
        }

        protected override IconInfo GetOverlayIcon()
        {
            return new IconInfo { Code = '\0' };
        }

        /// <summary>
        /// Sets both sync flags to false on every call, so this item never reports as synced or
        /// offers sync now.
        /// </summary>
        protected override void UpdateIsSynced()
        {
            IsSynced = false;
            IsCanSyncNow = false;
        }

        #endregion

        #region Methods
        #endregion
    }
}
