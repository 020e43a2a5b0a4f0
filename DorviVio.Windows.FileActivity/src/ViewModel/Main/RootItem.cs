namespace DorviVio.Windows.FileActivity.ViewModel.Main {
	using System;
	using System.Linq;
	using DorviVio.Windows.Common.Soap;
	using DorviVio.Windows.FileActivity.Messages;
	using PostSharp.Patterns.Model;
	using PropertyChanged;
	using DorviVio.Windows.Common.Provision;
	using System.Windows;

    #region RootItem

    /// <summary>
    /// Base class of those root items on files and folders pane
    /// </summary>
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
	public class RootItem : FolderItem {
        /// <summary>
        /// Resources are looked up on each access, so a missing key or wrong type yields null
        /// rather than an error here.
        /// </summary>
        private static RootItemTypeIconInfo[] sRootItemTypeIcons  => Application.Current.Resources["RootItemTypeIcons"]  as RootItemTypeIconInfo[];
        private static Style                  sFontDorviVioStyle => Application.Current.Resources["FontDorviVio"]     as Style;
        private static string                 sStringDownload     => Application.Current.Resources["StringDownload"]    as string;
        private static string                 sStringWebEdit      => Application.Current.Resources["StringWebEdit"]     as string;
        public  static string                 StringPin           => Application.Current.Resources["StringPin"]         as string;
        public  static string                 StringUnpin         => Application.Current.Resources["StringUnpin"]       as string;
        public  static string                 StringHide          => Application.Current.Resources["StringHide"]        as string;
        public  static string                 StringUnhide        => Application.Current.Resources["StringUnhide"]      as string;
        public  static string                 StringMoveUp        => Application.Current.Resources["StringMoveUp"]      as string;
        public  static string                 StringMoveDown      => Application.Current.Resources["StringMoveDown"]    as string;

		/// <summary>
		/// Group headers sit exactly on 100, 200 and 300; drives take values strictly between them,
		/// so a drive with Order4UI 150 is pinned, 250 is in your group and 350 is hidden.
		/// </summary>
		public static int ORDER_PINNED = 100;

		public static int ORDER_YOUR   = 200;

		public static int ORDER_HIDDEN = 300;

		private RootItemSyncStatus _mSyncStatus;
		private bool               _mShowPermissionNotification;
		private bool               _mHasSyncedItems;
		private bool               _mIsVisible;
		private bool               _mIsGroupExpanded;
		private bool               _mIsCanMoveUp;
		private bool               _mIsCanMoveDown;
		private int?               _mOrder;
		private int                _mOrder4UI;
		private DriveCategory      _mDriveCategory;

		/// <summary>
		/// Root item type
		/// </summary>
		public RootItemType  Type { get; private set; }

		/// <summary>
		/// Storage information for separate processes
		/// </summary>
		public StorageInfo   StorageInfo { get; private set; }

		/// <summary>
		/// Sync status of the item itself
		/// </summary>
		public RootItemSyncStatus             SyncStatus {
			get { return _mSyncStatus;             }
			set { _mSyncStatus = value; }
		}

		/// <summary>
		/// Flag indicating if the storage backing the root item does not support file download resume
		/// </summary>
		public bool  IsNotSupportResume {
			// With no StorageInfo the item counts as supporting resume.
			get { return StorageInfo?.IsSharepoint??false; }
		}

		/// <summary>
		/// Flag indicating if the storage backing the root item can add to sync
		/// </summary>
		public bool  IsCanAddToSync {
			// Requires write access and excludes user backup storages; false when StorageInfo is
			// null.
			get { return (StorageInfo?.IsCanWrite??false) && !(StorageInfo?.IsUserBackup??false); }
		}

		/// <summary>
		/// Flag indicating if should the permission notification be shown on this item
		/// </summary>
		public bool  ShowPermissionNotification {
			get { return _mShowPermissionNotification; }
			set { _mShowPermissionNotification = value; }
		}

		/// <summary>
		/// Flag indicating if should the overlay icon be shown on this item
		/// </summary>
		public bool  HasSyncedItems {
			get { return _mHasSyncedItems; }
			set { _mHasSyncedItems = value; }
		}

		/// <summary>
		/// Formatted string of download permission
		/// </summary>
		public string DownloadString => ((StorageInfo?.IsAllowDownload??false) ? "Yes" : "No");

		/// <summary>
		/// Formatted string of web edit permission
		/// </summary>
		public string WebEditString => ((StorageInfo?.IsAllowWebEdit??false) ? "Yes" : "No");

		/// <summary>
		/// Flag indicating if this item is drives group
		/// </summary>
		[DoNotNotify]
		[IgnoreAutoChangeNotification]
		public bool  IsDrivesGroup   => (Order4UI == ORDER_PINNED || Order4UI == ORDER_YOUR || Order4UI == ORDER_HIDDEN);

		/// <summary>
		/// Flag indicating if this item is pinned group
		/// </summary>
		[DoNotNotify]
		[IgnoreAutoChangeNotification]
		public bool  IsPinnedGroup   => (Order4UI == ORDER_PINNED);

		/// <summary>
		/// Flag indicating if this item is your group
		/// </summary>
		[DoNotNotify]
		[IgnoreAutoChangeNotification]
		public bool  IsYourGroup     => (Order4UI == ORDER_YOUR);

		/// <summary>
		/// Flag indicating if this item is hidden group
		/// </summary>
		[DoNotNotify]
		[IgnoreAutoChangeNotification]
		public bool  IsHiddenGroup   => (Order4UI == ORDER_HIDDEN);


		/// <summary>
		/// Flag indicating if this drive item is pinned
		/// </summary>
		[DoNotNotify]
		[IgnoreAutoChangeNotification]
		public bool  IsPinned    => (Order4UI >  ORDER_PINNED && Order4UI <  ORDER_YOUR);

		/// <summary>
		/// Flag indicating if this drive item is hidden
		/// </summary>
		[DoNotNotify]
		[IgnoreAutoChangeNotification]
		public bool  IsHidden    => (Order4UI >  ORDER_HIDDEN);

		/// <summary>
		/// Flag indicating if this drive item is in your group
		/// </summary>
		[DoNotNotify]
		[IgnoreAutoChangeNotification]
		public bool  IsYour      => (Order4UI >  ORDER_YOUR   && Order4UI < ORDER_HIDDEN);

		/// <summary>
		/// Flag indicating if this item is visible
		/// </summary>
		public bool  IsVisible { 
			get { return _mIsVisible; }
			set { _mIsVisible = value; }
		}

		/// <summary>
		/// Flag indicating if this item is expanded
		/// </summary>
		public bool  IsGroupExpanded { 
			get { return _mIsGroupExpanded; }
			set { _mIsGroupExpanded = value; }
		}

		/// <summary>
		/// Flag indicating if this item is root drive
		/// </summary>
		public bool IsDrive => (!IsDrivesGroup  && !String.IsNullOrEmpty(StorageInfo?.Url));

		/// <summary>
		/// Flag indicating if this item can pin
		/// </summary>
		public override bool IsCanPin   => (IsDrive && !IsPinned);

		/// <summary>
		/// Flag indicating if this item can unpin
		/// </summary>
		public override bool IsCanUnpin => (IsDrive &&  IsPinned);

		/// <summary>
		/// Flag indicating if this item can hide
		/// </summary>
		public override bool IsCanHide   => (IsDrive && !IsHidden);

		/// <summary>
		/// Flag indicating if this item can unhide
		/// </summary>
		public override bool IsCanUnhide => (IsDrive &&  IsHidden);

		/// <summary>
		/// Flag indicating if this item can move up
		/// </summary>
		public override bool IsCanMoveUp { 
			get { return _mIsCanMoveUp; }
			set { _mIsCanMoveUp = value; }
		}

		/// <summary>
		/// Flag indicating if this item can move down
		/// </summary>
		public override bool IsCanMoveDown { 
			get { return _mIsCanMoveDown; }
			set { _mIsCanMoveDown = value; }
		}

		/// <summary>
		/// Order of this item on the pane
		/// </summary>
		public int?  Order { 
			get { return _mOrder; }
			set { _mOrder = value; }
		}

		/// <summary>
		/// Fixed rank order of this item on the pane
		/// </summary>
		public int   Order4UI  { 
			get { return _mOrder4UI; }
			set { _mOrder4UI = value; }
		}

		/// <summary>
		/// Drive category
		/// </summary>
		public DriveCategory  DriveCategory {
			get { return _mDriveCategory;      }
			set { _mDriveCategory = value; }
		}

		/// <summary>
		/// Tooltip string of the drive category
		/// </summary>
		[DoNotNotify]
		[IgnoreAutoChangeNotification]
		public string  DriveTooltip { 
			get {
				// Only storage items get a tooltip; every other type returns null.
				if (Type != RootItemType.Storage && Type != RootItemType.SharedStorage)
					return null;

				// Produces lines such as title, then the access, then download and web edit with
				// Yes or No; a null StorageInfo leaves the access blank and shows No for both.
				return String.Format("{0}{1}My Permission: {2}{3}{4}: {5}{6}{7}: {8}", 
                      Title,
                      Environment.NewLine,
                      StorageInfo?.Access,
                      Environment.NewLine,
                      sStringDownload,
                      DownloadString,
                      Environment.NewLine,
                      sStringWebEdit,
                      WebEditString
                );
            }
		}


		/// <summary>
		/// A root that is not a drive (quick access, a drives group, ...).
		/// </summary>
		public RootItem(string title, RootItemType type = RootItemType.DorviVio) : base(title) {
			Type = type;
			Icon = GetRootIcon(type);
		}

		/// <summary>
		/// The root of a drive: its own or a shared one, with a copy of its storage information.
		/// </summary>
		public RootItem(StorageInfo storageInfo) : base(storageInfo.Name) {
			Type        = storageInfo.IsShared ? RootItemType.SharedStorage : RootItemType.Storage;
			FileUrl     = storageInfo.Url.TrimEnd(storageInfo.PathSeparator.ToCharArray());
			StorageInfo = (StorageInfo)storageInfo.Clone();
			Icon        = GetStorageIcon(storageInfo.Type, storageInfo.IsUserPersonal);
		}

		/// <summary>
		/// The root of a drive of the configuration.
		/// </summary>
		public RootItem(Common.Config.StorageSettings storageSettings) : this(storageSettings.ToStorageInfo()) {
		}

		#region Interfaces

        public void UpdateStorageInfo ( StorageInfo storageInfo ) {
			// Only storage items of matching sharedness are refreshed: a Storage item takes
			// non-shared info and a SharedStorage item takes shared info; any other pairing or
			// type leaves the item unchanged.
			if ((Type == RootItemType.Storage && !storageInfo.IsShared) || (Type == RootItemType.SharedStorage && storageInfo.IsShared)) {

				// Updates apply only when the incoming info has the same Id as the current one, so
				// info for another storage is ignored.
				if (StorageInfo.Id == storageInfo.Id) {
					Title = storageInfo.Name;

					// FileUrl is built from the incoming info, so it reflects the new Url, trimmed
					// of trailing separator characters.
					FileUrl     = storageInfo.Url.TrimEnd(storageInfo.PathSeparator.ToCharArray());
					// A clone is kept so later changes to the caller's object do not alter this
					// item.
					StorageInfo = (StorageInfo)storageInfo.Clone();

					// DriveTooltip ignores automatic notification, so it is signalled by hand
					// after its inputs change.
					NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(DriveTooltip));
				}
			}
		}

		/// <summary>
		/// Method to get correct icon info by root item type
		/// </summary>
		public static IconInfo GetRootIcon(RootItemType type) {
			try {
				IconInfo  icon = new IconInfo();

				// Every entry is checked, so when several share a type the last match wins; with
				// no match a new IconInfo is returned.
				foreach (var typeIcon in sRootItemTypeIcons) {
					if (typeIcon.Type == type) {
						icon = typeIcon.Icon;
					}
				}

				return icon;
			}
			catch (Exception err) {
				// Any failure, such as the resource being missing so the array is null, yields the
				// default IconInfo instead of throwing.
				return default(IconInfo);
			}
		}

		/// <summary>
		/// Method to get correct icon info by storage type and personal flag
		/// </summary>
		public static IconInfo  GetStorageIcon(StorageType storageType, bool isPersonal) {
			// Storage type is not used; only the personal flag picks the glyph.
			IconInfo icon = new IconInfo { Style = sFontDorviVioStyle };

			if (isPersonal) {
				icon.Code = '\ue618';
			}
			else {
				icon.Code = '\ue613';
			}

			return icon;
		}
		#endregion


		#region Overrides

		protected override IconInfo  GetNotSyncOverlayIcon() {
			// Viewer storages show the viewer overlay; without that entry a blank glyph is shown
			// rather than falling back to the base overlay.
			if (StorageInfo?.IsViewer??false) {
				return sOverlayIcons
							 .FirstOrDefault(oIcon => (oIcon.Overlay == OverlayStatus.Viewer))
							?.Icon ?? new IconInfo { Style = sFontAwesomeStyle, Code = '\0' };
			}
			else {
				return base.GetNotSyncOverlayIcon();
			}
		}

		#endregion
	}
	#endregion
}
