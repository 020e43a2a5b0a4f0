namespace DorviVio.Desktop.ApiClient.OpenApi.Client
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum UserOperationListModelStatus
    {

        [System.Runtime.Serialization.EnumMember(Value = @"WaitingToProcess")]
        WaitingToProcess = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"Processing")]
        Processing = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"WaitingToRetryProcess")]
        WaitingToRetryProcess = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"Failed")]
        Failed = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"Completed")]
        Completed = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"Canceled")]
        Canceled = 5,

        [System.Runtime.Serialization.EnumMember(Value = @"Deleted")]
        Deleted = 6,

        // States the desktop side names in its operation status mapping.
        [System.Runtime.Serialization.EnumMember(Value = @"Pending")]
        Pending = 7,

        [System.Runtime.Serialization.EnumMember(Value = @"Running")]
        Running = 8,

        [System.Runtime.Serialization.EnumMember(Value = @"Ok")]
        Ok = 9,

        [System.Runtime.Serialization.EnumMember(Value = @"NeedUserInput")]
        NeedUserInput = 10,

        [System.Runtime.Serialization.EnumMember(Value = @"BlockedInErp")]
        BlockedInErp = 11,

    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum UserOperationListModelType
    {

        [System.Runtime.Serialization.EnumMember(Value = @"ZipFiles")]
        ZipFiles = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"CopyMove")]
        CopyMove = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"AVScan")]
        AVScan = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"Copy")]
        Copy = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"Move")]
        Move = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"Delete")]
        Delete = 5,

        [System.Runtime.Serialization.EnumMember(Value = @"Restore")]
        Restore = 6,

        [System.Runtime.Serialization.EnumMember(Value = @"DeleteFromRecycleBin")]
        DeleteFromRecycleBin = 7,

        [System.Runtime.Serialization.EnumMember(Value = @"EditFile")]
        EditFile = 8,

        [System.Runtime.Serialization.EnumMember(Value = @"ZipSharedInFiles")]
        ZipSharedInFiles = 9,

        [System.Runtime.Serialization.EnumMember(Value = @"ZipUploadRequestFiles")]
        ZipUploadRequestFiles = 10,

        [System.Runtime.Serialization.EnumMember(Value = @"ZipSharedOutFiles")]
        ZipSharedOutFiles = 11,

        [System.Runtime.Serialization.EnumMember(Value = @"ZipUploadRequestFolders")]
        ZipUploadRequestFolders = 12,

        [System.Runtime.Serialization.EnumMember(Value = @"CopyFromShared")]
        CopyFromShared = 13,

        [System.Runtime.Serialization.EnumMember(Value = @"CalculateFolderSize")]
        CalculateFolderSize = 14,

        // Types the desktop side names in its operation status mapping.
        [System.Runtime.Serialization.EnumMember(Value = @"FileCopy")]
        FileCopy = 15,

        [System.Runtime.Serialization.EnumMember(Value = @"FileMove")]
        FileMove = 16,

        [System.Runtime.Serialization.EnumMember(Value = @"DirMove")]
        DirMove = 17,

        [System.Runtime.Serialization.EnumMember(Value = @"VersionRollback")]
        VersionRollback = 18,

        [System.Runtime.Serialization.EnumMember(Value = @"RecoverTag")]
        RecoverTag = 19,

        [System.Runtime.Serialization.EnumMember(Value = @"LongPath")]
        LongPath = 20,

        [System.Runtime.Serialization.EnumMember(Value = @"LongPathDownload")]
        LongPathDownload = 21,

        [System.Runtime.Serialization.EnumMember(Value = @"ThirdPartyFileUpload")]
        ThirdPartyFileUpload = 22,

        [System.Runtime.Serialization.EnumMember(Value = @"GmailFileUpload")]
        GmailFileUpload = 23,

        [System.Runtime.Serialization.EnumMember(Value = @"TweetMine")]
        TweetMine = 24,

        [System.Runtime.Serialization.EnumMember(Value = @"DownloadToSavedFolder")]
        DownloadToSavedFolder = 25,

        [System.Runtime.Serialization.EnumMember(Value = @"Unknown")]
        Unknown = 26,

        [System.Runtime.Serialization.EnumMember(Value = @"FileUpload")]
        FileUpload = 27,

        [System.Runtime.Serialization.EnumMember(Value = @"ImportPart2Forward")]
        ImportPart2Forward = 28,

        [System.Runtime.Serialization.EnumMember(Value = @"BgAction")]
        BgAction = 29,

    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum permissions
    {

        [System.Runtime.Serialization.EnumMember(Value = @"Read")]
        Read = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"Write")]
        Write = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"Delete")]
        Delete = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"Owner")]
        Owner = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"Download")]
        Download = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"Edit")]
        Edit = 5,

    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum permissions2
    {

        [System.Runtime.Serialization.EnumMember(Value = @"Read")]
        Read = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"Write")]
        Write = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"Delete")]
        Delete = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"Owner")]
        Owner = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"Download")]
        Download = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"Edit")]
        Edit = 5,

    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.2.0.0 (NJsonSchema v11.1.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum permissions3
    {

        [System.Runtime.Serialization.EnumMember(Value = @"Read")]
        Read = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"Write")]
        Write = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"Delete")]
        Delete = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"Owner")]
        Owner = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"Download")]
        Download = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"Edit")]
        Edit = 5,

    }
}
