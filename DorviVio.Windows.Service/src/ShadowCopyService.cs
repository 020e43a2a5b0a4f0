/*
 * WCF service object that builds a delta file for a file, working from a shadow copy through
 * FileDeltaHelper. Failures come back as a message string rather than as a fault.
 */
using DorviVio.Windows.Sync.Delta.Helpers;
using DorviVio.Windows.Sync.Delta.Wcf;
using GalsaRio.Common.Wpf.Wcf;
using System;

namespace DorviVio.Windows.Service
{
    public class ShadowCopyService : IShadowCopyService, IWcfHostBase
    {
        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public string GenerateDelta(string filePath, string signatureFilePath, string deltaFilePath)
        {
            // An empty string means success; any exception's message replaces it, so callers check
            // for an empty result.
            string error = string.Empty;

            try
            {
                FileDeltaHelper.GenerateDeltaWithShadowCopy(filePath, signatureFilePath, deltaFilePath);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            return error;
        }

        #region IWcfHostBase

        public void ClearCallback()
        {
            // not in use
        }

        public void SetCallback()
        {
            // not in use
        }

        public void ValidateConnection()
        {
            // not in use
        }

        #endregion
    }
}
