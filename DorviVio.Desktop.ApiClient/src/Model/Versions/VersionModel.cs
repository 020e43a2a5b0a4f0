/*
 * One file version as returned by IFileVersionsApiClient.GetVersions; its timestamps are DateTime
 * here, unlike the DateTimeOffset used on drive items.
 */
using System;

namespace DorviVio.Desktop.ApiClient.Model.Versions {
	public class VersionModel {
		public string Version { get; set; }
		public DateTime Created { get; set; }
		public DateTime Modified { get; set; }
		public long Size { get; set; }
		public string Owner { get; set; }
		public string Notes { get; set; }
		public bool IsCurrent { get; set; }
		public bool IsCheckedOut { get; set; }

		/// <summary>
		/// Empty constructor leaves every property at its default so the object can be filled
		/// property by property.
		/// </summary>
		public VersionModel() { }

		public VersionModel(string version, DateTime created, DateTime modified, long size, string owner, string notes, bool isCurrent, bool isCheckedOut) {
			Version = version;
			Created = created;
			Modified = modified;
			Size = size;
			Owner = owner;
			Notes = notes;
			IsCurrent = isCurrent;
			IsCheckedOut = isCheckedOut;
		}
	}
}
