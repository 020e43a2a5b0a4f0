/*
 * Represents one file conflict in the settings view. It wraps a LocalStore.FilesConflict and
 * derives display values from it: the storage name, the local and remote modified times, and the
 * suggested name for a kept local copy. It also exposes which resolutions are enabled, based on
 * the conflict type and who has the file checked out. The three choice flags act as a radio group:
 * setting any one to true clears the other two through their property setters, so notification
 * fires for each. GetLocalcopyName appends the user's name and a two-digit counter, skipping names
 * that already exist on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GalsaRio.Common.Utils;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.Settings
{
	[PostSharp.Patterns.Model.NotifyPropertyChanged]
	[AddINotifyPropertyChangedInterface]
	public class ConflictItem
	{
		/// <summary>
		/// The placeholder is replaced with the user name, and the optional group captures a
		/// two-digit copy number at the end of the name, as in "_ann02".
		/// </summary>
		public static readonly string LOCALCOPY_REGEX_TMPL = "_{0}(\\d{2})?$";
		public static readonly int LOCALCOPY_MAX = 5;

		#region Variables

		string path;

		string fileName;

		string fileUrl;

		LocalStore.FilesConflict conflictFile;

		DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem storageItem;

		bool isTakeServerCopy;

		bool isKeepLocalCopy;

		bool isKeepBoth;

		#endregion

		#region Property

		[DoNotNotify]
		[PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
		public string StorageName
		{
			// Uses the first segment of RelativePath, so "Docs\a\b.txt" gives "Docs"; a null path
			// or one without a backslash shows "-".
			get { return getSourceName(); }
		}

		public string FileName { get => getSourceFileName(); set => setSourceName(value); }

		public string FileUrl { get => getSourceUrl(); set => setSourceUrl(value); }

		public string RelativePath { get => getSourceRelativePath(); set => setSourceRelativePath(value); }

		public LocalStore.FilesConflict ConflictFile { get => conflictFile; set => conflictFile = value; }

		public DorviVio.Windows.FileActivity.ViewModel.Main.StorageItem StorageItem { get => storageItem; set => storageItem = value; }

		[DoNotNotify]
		[PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
		public DateTime LocalLMT
		{
			// DateTime.MinValue marks an unknown time and is returned unconverted.
			get => ConflictFile.LocalLMT != DateTime.MinValue ? ConflictFile.LocalLMT.ToLocalTime() : DateTime.MinValue;
		}

		[DoNotNotify]
		[PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
		public DateTime RemoteLMT
		{
			// ServerLMT is a Unix timestamp; zero or a negative value yields DateTime.MinValue.
			get => (ConflictFile.ServerLMT > 0 ? GalsaRio.Common.Utils.DateTimeUtil.DateTimeFromUnixTimestamp(ConflictFile.ServerLMT).ToLocalTime() : DateTime.MinValue);
		}

		public bool IsKeepBothEnabled
		{
			get => (ConflictFile.ConflictType == LocalStore.ConflictType.KeepBothConflict) ||
						(ConflictFile.ConflictType == LocalStore.ConflictType.ConflictRecovery);
		}

		public bool IsKeepLocalEnabled
		{
			// Keeping the local copy is allowed for keep-both and recovery conflicts, and
			// otherwise only when CheckedOutBy is empty.
			get => (ConflictFile.ConflictType == LocalStore.ConflictType.KeepBothConflict ||
				ConflictFile.ConflictType == LocalStore.ConflictType.ConflictRecovery) ||
				string.IsNullOrEmpty(ConflictFile.CheckedOutBy);
		}

		public bool IsKeepRemoteEnabled
		{
			get => true;
		}

		public bool IsDeleteServerCopy
		{
			get => (ConflictFile.ConflictType == LocalStore.ConflictType.RemoteRecoveryDeleted);
		}

		public bool IsRestoreServerCopy
		{
			// Restore applies when the server copy was deleted, or when the local copy cannot be
			// kept.
			get => (ConflictFile.ConflictType == LocalStore.ConflictType.RemoteRecoveryDeleted || !IsKeepLocalEnabled);
		}

		[DoNotNotify]
		[PostSharp.Patterns.Model.IgnoreAutoChangeNotification]
		public string LocalCopyName
		{
			get
			{
				return Path.GetFileName(GetLocalcopyName(ConflictFile.Name));
			}
		}

		public bool IsTakeServerCopy
		{
			get => isTakeServerCopy; set
			{
				isTakeServerCopy = value;
				// Only a true value clears the other flags, and setting them to false does not
				// trigger further changes.
				if (isTakeServerCopy)
				{
					IsKeepLocalCopy = false;
					IsKeepBoth = false;
				}
			}
		}

		public bool IsKeepLocalCopy
		{
			get => isKeepLocalCopy; set
			{
				isKeepLocalCopy = value;
				if (isKeepLocalCopy)
				{
					IsTakeServerCopy = false;
					IsKeepBoth = false;
				}
			}
		}

		public bool IsKeepBoth
		{
			get => isKeepBoth; set
			{
				isKeepBoth = value;
				if (isKeepBoth)
				{
					IsTakeServerCopy = false;
					IsKeepLocalCopy = false;
				}
			}
		}

		#endregion

		#region Methods

		string getSourceName()
		{
			int pos = this.RelativePath != null ? this.RelativePath.IndexOf('\\') : -1;
			if (pos == -1)
				return "-";

			return this.RelativePath.Substring(0, pos);
		}

		string getSourceFileName()
		{
			return this.fileName;
		}

		string getSourceUrl()
		{
			return this.fileUrl;
		}

		string getSourceRelativePath()
		{
			return this.path;
		}

		void setSourceName(string value)
		{
			this.fileName = value;
		}

		void setSourceUrl(string value)
		{
			this.fileUrl = value;
		}

		void setSourceRelativePath(string value)
		{
			this.path = value;
		}

		public string GetLocalcopyName(string fileName)
		{
			string folder = Path.GetDirectoryName(fileName);
			// The trailing separator lets folder be joined directly to the name later.
			if (!string.IsNullOrEmpty(folder))
				folder += @"\";

			string ext = Path.GetExtension(fileName);
			string name = Path.GetFileNameWithoutExtension(fileName);

			var config = GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance;
			string username = DorviVio.Windows.Common.SoapManager.Instance.UserFullName;
			if (string.IsNullOrEmpty(username))
			{
				// This fallback name drops a "DOMAIN\" prefix and an "@suffix", so both "CORP\ann"
				// and "ann@corp" become "ann".
				username = config.UserSettings.IsUsingAD ? Common.Soap.ShareSoapHandler.Instance.SsoFqdnUsername : config.UserSettings.UserName;
				//Trim the domain part from the user name.
				if (username.IndexOf("\\") != -1)
				{
					username = username.Substring(username.IndexOf("\\") + 1);
				}
				if (username.IndexOf("@") != -1)
				{
					username = username.Substring(0, username.IndexOf("@"));
				}
			}
			if (string.IsNullOrEmpty(username))
				username = System.Environment.UserName;

			string template = LOCALCOPY_REGEX_TMPL.Replace("{0}", username);
			Match match = Regex.Match(name, template, RegexOptions.IgnoreCase);

			int i = 0;

			if (match.Success)
			{
				string strnum = match.Groups[1].Value;
				// A name already ending in "_ann02" resumes counting at 2, and its digits are
				// removed so they can be added again below; with no digits, i stays 0.
				i = string.IsNullOrEmpty(strnum) ? 0 : int.Parse(strnum);

				if (i > 0)
					name = name.Remove(match.Groups[1].Index);
			}
			else
				name += @"_" + username;

			string rootFolder = folder;
			var root = Common.Services.CommonService.Instance.RootPath;
			// Existence is checked under the root path, but the returned name keeps the caller's
			// folder.
			if (!rootFolder.StartsWith(root))
				rootFolder = root + rootFolder;
			//Clear empty number.
			while (File.Exists(rootFolder + name + (i > 0 ? i.ToString().PadLeft(2, '0') : "") + ext))
				i++;

			if (i > 0)
				name += i.ToString().PadLeft(2, '0');

			return folder + name + ext;
		}
		#endregion
	}
}
