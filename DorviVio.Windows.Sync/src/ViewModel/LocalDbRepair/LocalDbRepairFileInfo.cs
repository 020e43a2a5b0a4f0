/*
 * Holds one file's values from three sources for local database repair: the file system, its
 * ESFiles database row and the server. The full constructor takes the status and file-system time
 * and size from the caller and copies the remaining fields from the ESFiles row. The parameterless
 * constructor leaves every field at its default.
 */
using DorviVio.Windows.LocalStore;
using GalsaRio.Common.Utils;
using System;

namespace DorviVio.Windows.Sync.ViewModel.LocalDbRepair
{
    public class LocalDbRepairFileInfo
    {
        public LocalDbRepairFileStatus Status
        { get; set; }

        public String FileName
        { get; set; }

        public String FileUrl
        { get; set; }

        public String RelativeName
        { get; set; }

        public DateTime FsLocalModTime
        { get; set; }

        public long FsLocalSize
        { get; set; }

        public DateTime DbLocalModTime
        { get; set; }

        public long  DbLocalSize
        { get; set; }

        public DateTime ServerCreateTime
        { get; set; }

        public DateTime ServerModTime
        { get; set; }

        public long ServerSize
        { get; set; }

        public string MD5Hash 
        { get; set; }

        public bool IsFolder
        { get; set; }

        public LocalDbRepairFileInfo() { }

        public LocalDbRepairFileInfo(ESFiles esFile, 
            LocalDbRepairFileStatus status, 
            DateTime fsModTime, long fsSize)
        {
            this.Status = status;
            this.FsLocalModTime = fsModTime;
            this.FsLocalSize = fsSize;
            this.FileName = esFile.FileName;
            this.FileUrl = esFile.FileURL;
            this.RelativeName = esFile.Name;
            this.DbLocalModTime = esFile.LocalLMT;
            this.DbLocalSize = esFile.LocalSize;
            // ServerCreationTime and ServerLMT are Unix timestamps. Each is turned into a DateTime
            // and then passed through ToLocalTime, unlike the database times, which are copied as
            // they are.
            this.ServerCreateTime = DateTimeUtil.DateTimeFromUnixTimestamp(esFile.ServerCreationTime).ToLocalTime();
            this.ServerModTime = DateTimeUtil.DateTimeFromUnixTimestamp(esFile.ServerLMT).ToLocalTime();
            this.ServerSize = esFile.ServerSize;
            this.MD5Hash = esFile.MD5Hash;
            this.IsFolder = esFile.IsFolder;
        }
    }
}
