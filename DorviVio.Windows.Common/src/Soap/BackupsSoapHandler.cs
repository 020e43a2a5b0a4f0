/*
 * Wraps the backup web service's calls (schedule lookup, starting, updating and finishing a
 * backup, logging path errors) in typed methods that each build an options object, send it through
 * the inherited result-handler call and throw on a nonzero error code. Authentication is not done
 * here: auth data, token, login status and login all go to the assigned share handler, so
 * ShareSoapHandler must be set before any call that needs them. The first instance constructed
 * becomes the static Instance, and later ones do not replace it. Init resets the inherited client
 * table and points the single client at the backups endpoint.
 */
using System.IO;
using System.Net;
using System.Web.Services.Protocols;
using DorviVio.Windows.Common.Backups;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.ResultHandlers;
using DorviVio.Windows.Common.SoapResults;
using GalsaRio.Common.Services;
using Logger = GalsaRio.Log.Logger;

namespace DorviVio.Windows.Common.Soap
{
    public class BackupsSoapHandler : DorviVioSoapHandler
    {
        private const string METHOD_GET_BACKUP_SCHEDULE = "GetBackupSchedule";
        private const string METHOD_START_BACKUP = "StartBackup";
        private const string METHOD_UPDATE_BACKUP = "UpdateBackup";
        private const string METHOD_FINISH_BACKUP = "FinishBackup";
        private const string METHOD_LOG_BACKUP_ERRORS = "LogBackupErrors";

        #region Fields

        private StorageSoapHandler fStorageSoapHandler;
        /// <summary>
        /// Source of all authentication for this handler and of IsBackupSupport; until the setter
        /// runs it is null, so those members throw NullReferenceException.
        /// </summary>
        private ShareSoapHandler fShareSoapHandler;

        #endregion //Fields

        #region Properties

        public StorageSoapHandler StorageSoapHandler { set => fStorageSoapHandler = value; }
        public ShareSoapHandler ShareSoapHandler { set => fShareSoapHandler = value; }

        /// <summary>
        /// Set only by the first constructor call; stays null until a handler is built.
        /// </summary>
        public static BackupsSoapHandler Instance
        {
            get;
            private set;
        }

        public bool IsBackupSupport => fShareSoapHandler.IsSupportBackups;
        
        #endregion //Properties

        #region CTOR
        public BackupsSoapHandler(NetworkStatusService networkStatusService)
            : base(networkStatusService)
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }
        #endregion // CTOR

        #region Init

        public override void Init(string soapUrlBase)
        {
            base.Init(soapUrlBase);
            // Empties the inherited prefix-keyed client table after base initialisation, so the
            // single client assigned next (Backups.asmx with the Backups proxy type) is the one
            // configured here.
            fSoapClientsByPrefix.Clear();


            fSoapClient = new SoapClientInfo()
            {
                Path = "Backups.asmx",
                SoapClientType = typeof(Backups.Backups)
            };
        }

        #endregion // Init

        #region SOAP calls

        public UserBackupSchedule GetBackupSchedule()
        {
            var options = new GetBackupScheduleOptions();
            // The base call already throws unless the handler yields exactly SoapResult with code
            // 0, so the check below is a second guard on the same condition.
            var soapResult =
                CallSoapServiceForSpecificResult(METHOD_GET_BACKUP_SCHEDULE, new object[] { options }, null, null, new GetBackupScheduleResultHandler(), typeof(SoapResult));
            if (soapResult.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_GET_BACKUP_SCHEDULE, soapResult);
            }

            // Yields null if the handler stored something other than a UserBackupSchedule.
            return soapResult.Result as UserBackupSchedule;
        }

        public int StartBackup(int scheduleId)
        {
            var options = new StartBackupOptions()
            {
                BackupScheduleId = scheduleId
            };

            var soapResult = CallSoapServiceForSpecificResult(METHOD_START_BACKUP, new object[] { options }, null, null, new StartBackupResultHandler(), typeof(SoapResult));
            if (soapResult.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_START_BACKUP, soapResult);
            }

            // Unboxing cast: throws if Result is null or not a boxed int.
            return (int)soapResult.Result;
        }

        public YesNoSoapResult FinishBackup(int backupId)
        {
            var options = new FinishBackupOptions()
            {
                Id = backupId
            };

            // The cast cannot fail once the call returns, because the base call throws unless the
            // result type is exactly YesNoSoapResult.
            var soapResult = (YesNoSoapResult)CallSoapServiceForSpecificResult(METHOD_FINISH_BACKUP, new object[] { options }, null, null, new YesNoResultHandler(), typeof(YesNoSoapResult));
            if (soapResult.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_FINISH_BACKUP, soapResult);
            }

            return soapResult;
        }

        public YesNoSoapResult LogBackupErrors(int scheduleId, UserPathBackupError[] userPathBackupErrors)
        {
            var options = new LogBackupErrorsOptions()
            {
                Id = scheduleId,
                Errors = userPathBackupErrors
            };

            var soapResult = (YesNoSoapResult)CallSoapServiceForSpecificResult(METHOD_LOG_BACKUP_ERRORS, new object[] { options }, null, null, new YesNoResultHandler(), typeof(YesNoSoapResult));
            if (soapResult.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_LOG_BACKUP_ERRORS, soapResult);
            }

            return soapResult;
        }

        public YesNoSoapResult UpdateBackup(int backupId)
        {
            var options = new UpdateBackupOptions()
            {
                Id = backupId
            };

            var soapResult = (YesNoSoapResult)CallSoapServiceForSpecificResult(METHOD_UPDATE_BACKUP, new object[] { options }, null, null, new YesNoResultHandler(), typeof(YesNoSoapResult));
            if (soapResult.ErrorCode != 0)
            {
                ThrowDorviVioError(METHOD_UPDATE_BACKUP, soapResult);
            }

            return soapResult;
        }

        #endregion // SOAP calls

        public override Data.SoapClientAuthData GetAuthData(object extraValue)
        {
            return fShareSoapHandler.GetAuthData(extraValue);
        }

        /// <summary>
        /// extraValue is ignored; the share handler's parameterless token is returned.
        /// </summary>
        protected override string GetToken(object extraValue)
        {
            return fShareSoapHandler.GetToken();
        }

        protected override bool GetLoginStatus(object extraValue)
        {
            return fShareSoapHandler.GetLoginStatusWrap(extraValue);
        }

        protected override bool DoLoginInternal(NetworkCredential credentials, object extraValue)
        {
            return fShareSoapHandler.DoLoginInternalWrap(credentials, extraValue);
        }

    } //class end
}
