/*
 * Upload result error cases, numbered implicitly from zero by position, so inserting a member
 * renumbers all later ones.
 */
namespace DorviVio.Windows.Common.SoapResults
{
    /// <summary>
    /// Defines the <see cref="UploadFileResultErrorCase"/>.
    /// </summary>
    public enum UploadFileResultErrorCase
    {
        Default,
        DeleteTemp,
        CreateTemp,
        ReadSource,
        WriteTarget,
        LockedTemp,
        NoFreeSpace,
        InvalidRange,
        WrongMD5,
        WrongFullSize,
        WrongFileName,
        ExceededNumberOfUpload,
        /// <summary>
        /// Takes twelve by position; Default, not Unknown, is zero.
        /// </summary>
        Unknown,
        IpNotInWhiteList,
        RestrictionsMet,
        FileCheckedOut,
        AVScanFailed,
        FileTemporaryLocked
    }
}
