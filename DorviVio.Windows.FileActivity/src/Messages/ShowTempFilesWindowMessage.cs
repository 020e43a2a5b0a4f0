/*
 * Message pairing a list of PartialUploadFileInfo records with a storage name; the list reference
 * is stored as passed, so the message sees later changes to that list.
 */
using DorviVio.Windows.Common.EsStorage;
using System.Collections.Generic;

namespace DorviVio.Windows.FileActivity.Messages
{
    public class ShowTempFilesWindowMessage
    {
        public List<PartialUploadFileInfo> PartialUploadFileInfos { get; set; }
        public string StorageName { get; set; }
        public ShowTempFilesWindowMessage(List<PartialUploadFileInfo> partialUploadFileInfos, string storageName)
        {
            PartialUploadFileInfos = partialUploadFileInfos;
            StorageName = storageName;
        }
    }
}
