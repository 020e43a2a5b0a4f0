/*
 * Base of the document item chain (item, preview, edit, checkout, then DriveItemModel); holds
 * name, URL, timestamps, size, file type and directory flag.
 */
using System;

namespace DorviVio.Desktop.ApiClient.Model.Drive {
	public class DocumentItemModel {
		public string Url { get; set; }
		public string Name { get; set; }
		public DateTimeOffset Modified { get; set; }
		public DateTimeOffset Created { get; set; }
		public bool IsDirectory { get; set; }
		public long Size { get; set; }
		public string FileType { get; set; }
		public bool IsThumbnailsSupported { get; set; }
	}
}
