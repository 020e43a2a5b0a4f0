using System.ServiceModel;

namespace DorviVio.Windows.Sync.Delta.Wcf
{
    /// <summary>
    /// Contract of the Windows service (021) that makes deltas of files through a Volume Shadow
    /// Copy snapshot, which needs rights the app does not have.
    /// </summary>
    [ServiceContract]
    public interface IShadowCopyService
    {
        /// <summary>
        /// Writes the delta of filePath against the signature to deltaFilePath; returns the error
        /// message, or an empty string on success.
        /// </summary>
        [OperationContract]
        string GenerateDelta(string filePath, string signatureFilePath, string deltaFilePath);
    }
}
