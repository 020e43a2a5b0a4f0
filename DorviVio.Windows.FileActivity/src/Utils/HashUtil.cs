using System;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using GalsaRio.Log;

namespace DorviVio.Windows.FileActivity.Utils
{
    /// <summary>
    /// Decides whether a local file still matches the server copy by comparing hashes.
    /// </summary>
    public static class HashUtil
    {
        /// <summary>
        /// Compare the file hashes between the local and server file
        /// </summary>
        /// <param name="esFile">The ESFiles database record</param>
        /// <param name="site">The StorageSetting</param>
        /// <param name="filePath">The local file path</param>
        /// <param name="isHashCompared">To indicate if the hash comparison was done successfully</param>
        /// <param name="localHash">The file hash for the file located at <paramref name="filePath"/></param>
        /// <param name="remoteHash">The file hash retrieved from the server</param>
        public static bool CompareFilesByHashes(ESFiles esFile, StorageSettings site, string filePath, long localFileSize, ref bool isHashCompared,
                                                out string localHash, out string remoteHash)
        {
            return CompareFilesByHashes(esFile.FileURL, site.Name, filePath, localFileSize, ref isHashCompared, out localHash, out remoteHash);
        }

        /// <summary>
        /// Compare the file hashes between the local and server file
        /// </summary>
        /// <param name="fileUrl">The file url</param>
        /// <param name="siteName">The storage name</param>
        /// <param name="filePath">The local file path</param>
        /// <param name="isHashCompared">To indicate if the hash comparison was done successfully</param>
        /// <param name="localHash">The file hash for the file located at <paramref name="filePath"/></param>
        /// <param name="remoteHash">The file hash retrieved from the server</param>
        public static bool CompareFilesByHashes(string fileUrl, string siteName, string filePath, long localFileSize, ref bool isHashCompared,
                                                out string localHash, out string remoteHash)
        {
            // Stays false unless a hash was actually compared and matched, so a failed lookup
            // reads as "different".
            bool result = false;
            // Set to empty so callers always get a non-null value, even when no comparison runs.
            localHash = "";
            remoteHash = "";

            string remoteEntireHash = "";
            string remoteCustomHash = "";
            int remoteHashPartSize = 0;

            try
            {
                // The -1 and false arguments are passed as they stand; localFileSize lets the
                // server size its hash to the local file.
                GetFileHashSoapResult hashResult = StorageSoapHandler.Instance.GetFileHash(fileUrl, -1, localFileSize, false, siteName);
                Logger.LogI("ResultCode: {0}, ResultValue: {1}", hashResult.ErrorCode, hashResult.Result);
                if (hashResult.ErrorCode == 0 && hashResult.Result != null)
                {
                    remoteEntireHash = hashResult.Result.EntireHash;
                    remoteCustomHash = hashResult.Result.CustomHash;
                    remoteHashPartSize = hashResult.Result.PartSize;
                    Logger.LogI("remoteEntireHash: {0}, remoteCustomHash: {1}, remoteHashPartSize: {2}", remoteEntireHash, remoteCustomHash, remoteHashPartSize);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot get file hash from server - {0}: {1}", fileUrl, ex.Message);
                var eshEx = ex as DorviVio.Windows.Common.Exceptions.SoapHandlerException;
                // A SoapHandlerException with error code -3 is swallowed and treated as "no remote
                // hash"; any other exception, including non-SOAP ones, is rethrown.
                if (eshEx?.ErrorCode != -3)
                    throw;
            }

            // The whole-file hash takes precedence; the part-based hash is used only when no
            // whole-file hash came back.
            if (!string.IsNullOrEmpty(remoteEntireHash))
            {
                remoteHash = remoteEntireHash;
                localHash =
                    GalsaRio.Common.Utils.HashUtil.ComputeEntireFileHash(filePath);
                Logger.LogI("localEntireHash: {0}, remoteEntireHash: {1}", localHash,
                                  remoteEntireHash);
                result = localHash.Equals(remoteEntireHash);
                // Set only on a real comparison; it is never reset to false here, so the caller
                // must initialise it.
                isHashCompared = true;
            }
            else if (!string.IsNullOrEmpty(remoteCustomHash) && remoteHashPartSize > 0)
            {
                remoteHash = remoteCustomHash;
                localHash = GalsaRio.Common.Utils.HashUtil.ComputeCustomFileHash(filePath,
                                                    remoteHashPartSize);
                Logger.LogI("localCustomHash: {0}, remoteCustomHash: {1}", localHash,
                                  remoteCustomHash);
                result = localHash.Equals(remoteCustomHash);
                isHashCompared = true;
            }

            // False covers both a mismatch and no comparison at all; check isHashCompared to tell
            // them apart.
            return result;
        }
    }
}
