using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsStorage;
using DorviVio.Windows.Common.SoapResults;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using GetFilesResult = DorviVio.Windows.Common.Data.GetFilesResult;

namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="IDriveFilesApi"/>: file and folder operations on a drive, addressed by
    /// drive name and path.
    /// </summary>
    public interface IDriveFilesApi
    {
        Task<GetFilesResult> GetFiles(string driveName, string relPath);

        Task<GetSyncEventsResult> GetFilesChanges(string driveName, string relPath, int? sinceEventId);

        Task<GetFileInfoSoapResult> GetFileInfo(string driveName, string relPath);

        Task<EventIdSoapResult> Rename(string driveName, string oldPath, string newPath);

        Task<DeleteSoapResult> Delete(string driveName, string relPath, bool confirmed);

        Task<DeleteSoapResult> DeleteFolder12(string driveName, string relPath, bool confirmed);

        Task<GetFileInfoSoapResult> CheckInFile(string driveName, string relPath, string notes, bool retainCheckout);

        Task<GetFileInfoSoapResult> CheckOutFile(string driveName, string relPath);

        Task<GetFileInfoSoapResult> UndoCheckOutFile(string driveName, string relPath);

        Task<FinishPartialUploadSoapResult> FinishPartialUpload(string driveName, string relPath, int partSize, long fileSize, IEnumerable<Tuple<int, string>> md5hashes, DateTime lastModTime, IEnumerable<int> documentTags, IEnumerable<int> clearTagCategories);

        Task<GetFileInfoSoapResult> UploadFile(string driveName, string relPath, Stream fileStream, DateTime lastModTime, IEnumerable<int> documentTags, IEnumerable<int> clearTagCategories, long fileSize);

        Task<SoapResult<Tuple<int, string>>> UploadFilePart(string driveName, string relPath, Stream fileStream, int partSize, long rangeFrom, long rangeTo, long fileSize);

        Task<GetFileHashSoapResult> GetFileHash(string driveName, string relPath, int partSize, long fileSize, bool tempFile);

        Task<FolderSizeSoapResult> GetFolderSize(string driveName, string relPath);

        Task<YesNoSoapResult> CopyItemsFromShared(string driveName, string relPath, IEnumerable<CopySharedFileInfo> items);

        Task<YesNoSoapResult> CopyMoveFiles(string srcDriveName, string srcPath, string dstDriveName, string dstPath, List<string> files, List<string> destNames, bool isMove);

        Task<GetFileInfoSoapResult> CreateDocument(string driveName, string relPath, string documentKey, int[] docTagsId, int[] cleareCategoriesId);

        Task<GetFileInfoSoapResult> CreateFolder(string driveName, string relPath, string folderName);

        Task<StringSoapResult> GetPreviewUrl(string driveName, string relPath);

        Task<GuidSoapResult> ZipFiles(string driveName, string relPath, IEnumerable<string> files, string zipName);
    }
}
