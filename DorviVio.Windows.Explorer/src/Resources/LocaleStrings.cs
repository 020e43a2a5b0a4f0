/*
 * Loads the locale string XAML from this class's assembly into one static dictionary, optionally
 * overlaid by a localized dictionary, and exposes each entry as a string property. Each
 * construction replaces both the shared dictionary and the instance, and the Instance getter
 * builds a default instance on first use. Properties read the dictionary on every access, so they
 * reflect whichever construction ran last.
 */
using System;
using System.Windows;

namespace DorviVio.Windows.Explorer.Resources
{

    /// <summary>
    /// This class provides access to the locale strings dictionary without having to go clunkily via Application.Current.FindResource
    /// It is designed to be used in codebehind only.
    /// For XAML usage, use the LocaleStringsExtension
    /// </summary>
    public class LocaleStrings
    {
        /// <summary>
        /// Static and rebuilt on every constructor call, so an older LocaleStrings object reads
        /// from the newest dictionary, not from the one it built.
        /// </summary>
        private static ResourceDictionary sLocaleStrings;
        /// <summary>
        /// Set at the end of the constructor, so the most recently constructed object becomes the
        /// singleton.
        /// </summary>
        private static LocaleStrings sInstance;

        /// <summary>
        /// Each property uses its own name as the key. A key missing from every merged dictionary,
        /// or a resource that is not a string, yields null rather than throwing. Renaming a
        /// property is harmless only while its string literal stays unchanged.
        /// </summary>
        public string StringTestingSettings => sLocaleStrings["StringTestingSettings"] as string;
        public string StringErrorWSResponse => sLocaleStrings["StringErrorWSResponse"] as string;
        public string StringErrorWSTestResponseError => sLocaleStrings["StringErrorWSTestResponseError"] as string;
        public string StringSyncConfirmResetCache => sLocaleStrings["StringSyncConfirmResetCache"] as string;
        public string StringWaitingForServer => sLocaleStrings["StringWaitingForServer"] as string;
        public string StringSyncCanceledByUser => sLocaleStrings["StringSyncCanceledByUser"] as string;
        public string StringSyncNetworkFisable => sLocaleStrings["StringSyncNetworkFisable"] as string;
        public string StringErrorBlocked => sLocaleStrings["StringErrorBlocked"] as string;
        public string StringCleanExit => sLocaleStrings["StringCleanExit"] as string;
        public string ApplicationCriticalError => sLocaleStrings["ApplicationCriticalError"] as string;
        public string ApplicationCriticalErrorTitle => sLocaleStrings["ApplicationCriticalErrorTitle"] as string;
        public string CommonSharingError => sLocaleStrings["CommonSharingError"] as string;
        public string DorviVioCHFFail => sLocaleStrings["DorviVioCHFFail"] as string;
        public string DorviVioCHFPrompt => sLocaleStrings["DorviVioCHFPrompt"] as string;
        public string DorviVioCHFSameLocation => sLocaleStrings["DorviVioCHFSameLocation"] as string;
        public string EmailNotEntered => sLocaleStrings["EmailNotEntered"] as string;
        public string ErrorShowingFileInExplorer => sLocaleStrings["ErrorShowingFileInExplorer"] as string;
        public string MultipleDocumentsSuccessfullShare => sLocaleStrings["MultipleDocumentsSuccessfullShare"] as string;
        public string NameNotEntered => sLocaleStrings["NameNotEntered"] as string;
        public string RecipientHasNoMobile => sLocaleStrings["RecipientHasNoMobile"] as string;
        public string ResendSuccess => sLocaleStrings["ResendSuccess"] as string;
        public string SelectFilesForUpload => sLocaleStrings["SelectFilesForUpload"] as string;
        public string SingleDocumentSuccessfullShare => sLocaleStrings["SingleDocumentSuccessfullShare"] as string;
        public string SingleFileOverwriteConfirm => sLocaleStrings["SingleFileOverwriteConfirm"] as string;
        public string StoppingSync => sLocaleStrings["StoppingSync"] as string;
        public string StringAddToFavourites => sLocaleStrings["StringAddToFavourites"] as string;
        public string StringCacheClearPrompt => sLocaleStrings["StringCacheClearPrompt"] as string;
        public string StringCheckInError => sLocaleStrings["StringCheckInError"] as string;
        public string StringCheckInErrorInUploadQueue => sLocaleStrings["StringCheckInErrorInUploadQueue"] as string;
        public string StringCheckInFromFileOpen => sLocaleStrings["StringCheckInFromFileOpen"] as string;
        public string StringCheckOutError => sLocaleStrings["StringCheckOutError"] as string;
        public string StringCheckOutSuccess => sLocaleStrings["StringCheckOutSuccess"] as string;
        public string StringConfirmFullSync => sLocaleStrings["StringConfirmFullSync"] as string;
        public string StringConfirmRevokeFR => sLocaleStrings["StringConfirmRevokeFR"] as string;
        public string StringDeleteFileMany => sLocaleStrings["StringDeleteFileMany"] as string;
        public string StringDeleteFileSingle => sLocaleStrings["StringDeleteFileSingle"] as string;
        public string StringDiscardCheckoutWarning => sLocaleStrings["StringDiscardCheckoutWarning"] as string;
        public string StringDorviVioDesktop => sLocaleStrings["StringDorviVioDesktop"] as string;
        public string StringEmptyProxyURL => sLocaleStrings["StringEmptyProxyURL"] as string;
        public string StringEmptyWSPassword => sLocaleStrings["StringEmptyWSPassword"] as string;
        public string StringEmptyWSURL => sLocaleStrings["StringEmptyWSURL"] as string;
        public string StringEmptyWSUserName => sLocaleStrings["StringEmptyWSUserName"] as string;
        public string StringErrorBackendNotSupport => sLocaleStrings["StringErrorBackendNotSupport"] as string;
        public string StringErrorCheckOutAlreadyCheckedOut => sLocaleStrings["StringErrorCheckOutAlreadyCheckedOut"] as string;
        public string StringErrorDeviceSerialNotMatch => sLocaleStrings["StringErrorDeviceSerialNotMatch"] as string;
        public string StringErrorDriveNotFound => sLocaleStrings["StringErrorDriveNotFound"] as string;
        public string StringErrorDorviVioUrlIsNotValid => sLocaleStrings["StringErrorDorviVioUrlIsNotValid"] as string;
        public string StringErrorESLinkNoPermission => sLocaleStrings["StringErrorESLinkNoPermission"] as string;
        public string StringErrorESLinkNotFound => sLocaleStrings["StringErrorESLinkNotFound"] as string;
        public string StringErrorFileActivityNothingToExport => sLocaleStrings["StringErrorFileActivityNothingToExport"] as string;
        public string StringErrorFileExist => sLocaleStrings["StringErrorFileExist"] as string;
        public string StringErrorFileRequestExpired => sLocaleStrings["StringErrorFileRequestExpired"] as string;
        public string StringErrorFileRequestWrongLink => sLocaleStrings["StringErrorFileRequestWrongLink"] as string;
        public string StringErrorFolderExist => sLocaleStrings["StringErrorFolderExist"] as string;
        public string StringErrorImportRecipients => sLocaleStrings["StringErrorImportRecipients"] as string;
        public string StringErrorInvalidLink => sLocaleStrings["StringErrorInvalidLink"] as string;
        public string StringErrorLoggedInFromAnotherDevice => sLocaleStrings["StringErrorLoggedInFromAnotherDevice"] as string;
        public string StringErrorOpenFileCannotFindDrive => sLocaleStrings["StringErrorOpenFileCannotFindDrive"] as string;
        public string StringErrorPathNotFound => sLocaleStrings["StringErrorPathNotFound"] as string;
        public string StringErrorSelectAtLeastOneFileFolder => sLocaleStrings["StringErrorSelectAtLeastOneFileFolder"] as string;
        public string StringErrorSharedInOutWrongLink => sLocaleStrings["StringErrorSharedInOutWrongLink"] as string;
        public string StringErrorValueCannotBeEmpty => sLocaleStrings["StringErrorValueCannotBeEmpty"] as string;
        public string StringErrorValueMustBeGreaterZero => sLocaleStrings["StringErrorValueMustBeGreaterZero"] as string;
        public string StringErrorWrongServerName => sLocaleStrings["StringErrorWrongServerName"] as string;
        public string StringExpiresMustBeHourGreaterThanNow => sLocaleStrings["StringExpiresMustBeHourGreaterThanNow"] as string;
        public string StringFileAlreadyExistInDestination => sLocaleStrings["StringFileAlreadyExistInDestination"] as string;
        public string StringFileAlreadyInQueueError => sLocaleStrings["StringFileAlreadyInQueueError"] as string;
        public string StringFileDoubleClickConfirmOpenCheckedOut => sLocaleStrings["StringFileDoubleClickConfirmOpenCheckedOut"] as string;
        public string StringFileNotSyncedError => sLocaleStrings["StringFileNotSyncedError"] as string;
        public string StringGenericWSAccessError => sLocaleStrings["StringGenericWSAccessError"] as string;
        public string StringNeedCheckShareTerms => sLocaleStrings["StringNeedCheckShareTerms"] as string;
        public string StringNetworkError => sLocaleStrings["StringNetworkError"] as string;
        public string StringNoRecipients => sLocaleStrings["StringNoRecipients"] as string;
        public string StringPleaseSelectUser => sLocaleStrings["StringPleaseSelectUser"] as string;
        public string StringValidatorEmailNotValid => sLocaleStrings["StringValidatorEmailNotValid"] as string;
        public string StringValidatorMobileNotValid => sLocaleStrings["StringValidatorMobileNotValid"] as string;
        public string StringPromptFileActivityClearAll => sLocaleStrings["StringPromptFileActivityClearAll"] as string;
        public string StringPromptFileActivityClearFailed => sLocaleStrings["StringPromptFileActivityClearFailed"] as string;
        public string StringPromptFileActivityClearSuccess => sLocaleStrings["StringPromptFileActivityClearSuccess"] as string;
        public string StringRefreshSettingsConfirm => sLocaleStrings["StringRefreshSettingsConfirm"] as string;
        public string StringRefreshSettingsProgress => sLocaleStrings["StringRefreshSettingsProgress"] as string;
        public string StringRemoveFavourites => sLocaleStrings["StringRemoveFavourites"] as string;
        public string StringRemoveUserPermission => sLocaleStrings["StringRemoveUserPermission"] as string;
        public string StringRemoveShare => sLocaleStrings["StringRemoveShare"] as string;
        public string StringRemoveSharesMany => sLocaleStrings["StringRemoveSharesMany"] as string;
        public string StringAllRecipients => sLocaleStrings["StringAllRecipients"] as string;
        public string StringRenameFolder => sLocaleStrings["StringRenameFolder"] as string;
        public string StringShareFileNotSynced => sLocaleStrings["StringShareFileNotSynced"] as string;
        public string StringSuccessfullSendUploadRequest => sLocaleStrings["StringSuccessfullSendUploadRequest"] as string;
        public string StringSuccessfullUpdateUploadRequest => sLocaleStrings["StringSuccessfullUpdateUploadRequest"] as string;
        public string StringSyncStopWarning => sLocaleStrings["StringSyncStopWarning"] as string;
        public string StringTagDocuments => sLocaleStrings["StringTagDocuments"] as string;
        public string StringUndoCheckOutConfirm => sLocaleStrings["StringUndoCheckOutConfirm"] as string;
        public string StringUndoCheckOutError => sLocaleStrings["StringUndoCheckOutError"] as string;
        public string StringUndoCheckOutSuccess => sLocaleStrings["StringUndoCheckOutSuccess"] as string;
        public string StringUnsuccessfullSendUploadRequest => sLocaleStrings["StringUnsuccessfullSendUploadRequest"] as string;
        public string StringWarningLoggedInFromAnotheDevice => sLocaleStrings["StringWarningLoggedInFromAnotheDevice"] as string;
        public string StringWarningSyncIsRunning => sLocaleStrings["StringWarningSyncIsRunning"] as string;
        public string UpdateAvailableMessage => sLocaleStrings["UpdateAvailableMessage"] as string;
        public string UpdateAvailableTitle => sLocaleStrings["UpdateAvailableTitle"] as string;
        public string UpdateConfirmationMessage => sLocaleStrings["UpdateConfirmationMessage"] as string;
        public string VersionRestorePrompt => sLocaleStrings["VersionRestorePrompt"] as string;
        public string VersionRestoreSuccess => sLocaleStrings["VersionRestoreSuccess"] as string;
        public string StringLabelRestoreVersion => sLocaleStrings["StringLabelRestoreVersion"] as string;
        public string StringErrorRestoreVersion => sLocaleStrings["StringErrorRestoreVersion"] as string;
        public string WarningExitForm => sLocaleStrings["WarningExitForm"] as string;
        public string WarningShareApprovalRequest => sLocaleStrings["WarningShareApprovalRequest"] as string;

        /// <summary>
        /// The singleton instance of LocaleStrings
        /// </summary>
        public static LocaleStrings Instance
        {
            // Builds a default instance with no localized overlay only if none was ever
            // constructed. An instance created earlier with a localized dictionary is returned as
            // is, with its overlay kept.
            get
            {
                if (sInstance == null)
                {
                    // The new object is discarded here because the constructor stores itself in
                    // sInstance.
                    _ = new LocaleStrings(null);
                }

                return sInstance;
            }
        }

        /// <summary>
        /// Constructor which loads the default locale string resources
        /// </summary>
        /// <param name="localized">to allow the localized .exe or possible localized .wpf to provide a further dictionary, which will replace all mergedDictionaries entries in this instance</param>
        public LocaleStrings(ResourceDictionary localized)
        {
            // Setting Source loads the XAML immediately. The pack URI names this class's own
            // assembly, so the file must be compiled into it at Resources/LocaleStrings.xaml or
            // the load throws. Because this runs before either static field is assigned, a failed
            // load leaves any earlier dictionary and instance in place.
            var res = new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/" + GetType().Assembly.GetName().Name + ";component/Resources/LocaleStrings.xaml")
            };

            // The defaults are added as a merged dictionary rather than used directly so that a
            // localized dictionary can sit beside them.
            sLocaleStrings = new ResourceDictionary();
            sLocaleStrings.MergedDictionaries.Add(res);

            // WPF searches merged dictionaries from the last added to the first, so keys in
            // localized override the defaults and missing keys fall back to them. A localized
            // dictionary that holds only StringCleanExit changes that one string.
            if (localized != null)
            {
                sLocaleStrings.MergedDictionaries.Add(localized);
            }

            sInstance = this;
        }
    }
}
