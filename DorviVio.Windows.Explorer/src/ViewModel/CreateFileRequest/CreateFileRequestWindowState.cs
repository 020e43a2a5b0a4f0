/*
 * Holds the state of a window that creates or edits file upload requests sent to external
 * recipients, reusing the share window's base logic but reading request settings instead of share
 * settings. When the window's files are set, CheckLoadSharedFileInfo builds a
 * FileRequestOptionsItem from user settings and lets the drive's storage policy override some of
 * them. In edit mode it then loads the existing request by its session through
 * LoadFileRequestInfoAsync. That loader fetches the requests on a worker thread, keeps only new
 * ones, and turns each into a recipient with its own options. Resending emails goes through the
 * file request API, and validation combines the base checks with the request options' checks.
 */
using DorviVio.Windows.Explorer.Helpers;
using GalsaRio.Common.Wpf.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using DorviVio.Windows.Common.EsShare2;
using System.Threading.Tasks;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using PropertyChanged;
using NLog;
using DorviVio.Windows.Explorer.ViewModel.CreateShare;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using CommunityToolkit.Mvvm.DependencyInjection;
using DorviVio.Windows.Common.Config;
using GalsaRio.Common.Config;
using System.Windows.Documents;
using DorviVio.Windows.Common;
using System.Threading;
using DorviVio.Windows.Common.EsShare;
using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Common.Interfaces;
using DorviVio.Windows.Explorer.Interfaces;
using NotificationState = DorviVio.Windows.Common.EsShare2.NotificationState;
using UploadRequestStatus = DorviVio.Windows.Common.EsShare2.UploadRequestStatus;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.ViewModel.CreateFileRequest;

[NotifyPropertyChanged]
[AddINotifyPropertyChangedInterface]
public class CreateFileRequestWindowState : CreateShareWindowState
{
    private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Set once in the constructor; the base class receives no share API, so every request call
    /// here goes through this field.
    /// </summary>
    private IFileRequestApi _fileRequestApi;

    #region Properties

    public bool IsNoOfUploadsNotRequired { get; set; }

    public bool IsFileSizeLimitNotRequired { get; set; }

    public bool IsWhiteList { get; set; }

    /// <summary>
    /// Derived, never stored: when the whitelist setting is off, the extension list is treated as a
    /// blacklist.
    /// </summary>
    public bool IsBlackList { get => !IsWhiteList; }

    public bool IsFileSizeMesureMB { get; set; }

    public bool IsFileSizeMesureGB { get; set; }

    public string Session { get; set; }

    public int? StorageId { get; set; }

    public Guid DriveId { get; set; }

    /// <summary>
    /// Typed view of the base ShareOptions; it is null whenever ShareOptions holds an options
    /// object of another type.
    /// </summary>
    public FileRequestOptionsItem FROptions
    {
        get => ShareOptions as FileRequestOptionsItem;
        set => ShareOptions = value;
    }

    public ICommand CreateFileRequestCommand { get; private set; }

    #endregion

    /// <summary>
    /// The window passes the request's session (or the file title when revoking) and the drive the
    /// request is for; the request itself is sent by CreateFileRequestCommand. File requests use no
    /// share API.
    /// </summary>
    public CreateFileRequestWindowState(IView view, string session, IFileRequestApi fileRequestApi, IDriveFilesApi driveFilesApi, ILoginStatusProvider loginStatusProvider, IApiVersionProvider apiVersionProvider, RootItem rootItem = null)
        : base(view, null, driveFilesApi, loginStatusProvider, apiVersionProvider)
    {
        Session = session;
        _fileRequestApi = fileRequestApi;
        // Without storage info, DriveId stays Guid.Empty and StorageId stays null, so
        // CheckLoadSharedFileInfo keeps the user-level settings instead of a drive policy.
        if (rootItem?.StorageInfo != null)
        {
            DriveId = rootItem.StorageInfo.DriveId;
            StorageId = rootItem.StorageInfo.Id;
        }
        CreateFileRequestCommand = new Commands.CreateFileRequest.CreateFileRequestCommand(view);
    }

    protected override void Loaded(object parameter)
    {
        base.Loaded(parameter);
        // Runs after the base handler, so the window starts marked as having errors whatever the
        // base computed, including when LoadFileRequestInfoAsync calls this again after loading.
        hasErrors = true;
    }

    /// <summary>
    /// A request follows its drive's request policy, which CheckLoadSharedFileInfo applies when the
    /// window's files are set; the share policy the base window loads does not apply to it.
    /// </summary>
    protected override System.Threading.Tasks.Task InitializePolicy()
    {
        return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Limits recipient search to external people. With the group-aware provider, internal users
    /// and groups are dropped and external groups follow IsSupportExternalGroups; otherwise the
    /// plain provider is switched to external only.
    /// </summary>
    protected override Providers.ShareUserAutoCompleteProvider CreateAutoCompleteProvider()
    {
        var p = base.CreateAutoCompleteProvider();
        if (p is Providers.ShareUserGroupAutoCompleteProvider gp)
        {
            gp.IncludeExternal = true;
            gp.IncludeInternal = false;
            gp.IncludeGroups   = false;
            gp.IncludeExternalGroups = IsSupportExternalGroups;
        }
        else
        {
            p.IsOnlyInternal = false;
            p.IsOnlyExternal = true;
        }

        return p;
    }

    protected override void CheckShareOptions()
    {
        base.CheckShareOptions();
    }

    protected override void CheckRecipients()
    {
        base.CheckRecipients();
    }

    /// <summary>
    /// Declared async void, so callers cannot await it; the edit-mode load below finishes later and
    /// updates Recipients and ShareOptions when it completes. Settings are applied in layers: user
    /// settings first, then the drive's storage policy, then the resulting flags are copied into
    /// the new options.
    /// </summary>
    protected override async void CheckLoadSharedFileInfo()
    {
        // Writes the field directly so the options object is replaced before any of the flags
        // below are copied into it.
        _shareOptions = new FileRequestOptionsItem(this);

        UserSettings us = GalsaRio.Common.Config.SettingsBase<Configuration>.Instance.UserSettings;
        IsMultiAd = us.MultiAD;
        IsSMSEnable = us.EnableSMS;
        IsOtp = us.OtpRequiredForUploadRequest;
        IsOtpNotRequired = !us.OtpRequiredForUploadRequest;
        IsExpiryNotRequired = !us.ExpireRequiredForUploadRequest;
        IsExternalSharingEnabled = us.UploadRequests;
        IsNoOfUploadsNotRequired = !us.NumberOfUploadRequired;
        IsFileSizeLimitNotRequired = !us.FileSizeRequired;

        IsWhiteList = us.WhiteList;
        // A null or unrecognised measure counts as GB; only "MB", in any letter case, selects
        // megabytes.
        IsFileSizeMesureMB = "MB".Equals(us.FileSizeMeasure ?? "", StringComparison.InvariantCultureIgnoreCase);
        IsFileSizeMesureGB = !IsFileSizeMesureMB;

        IsViewOnlySupported = false;
        Notifications = us.FileRequestNotifications;

        if (!string.IsNullOrEmpty(us.OTPLabel))
        {
            OTPLabel = us.OTPLabel;
        }
         
        if (us.OTPFormats != null)
        {
            OTPRegexps.Clear();
            OTPRegexps.AddRange(us.OTPFormats.Select(of => of.RegEx).ToList());
        }

        // The default expiry is capped by the maximum when one is set: a default of 14 days with a
        // max of 10 gives 10, a default of 7 with a max of 30 gives 7, and a max of 0 gives the
        // full 14. A default of zero or less leaves defaultExpireAt unchanged.
        if (us.DefaultURDuration > 0)
        {
            defaultExpireAt = DateTime.Now.AddDays(us.MaxDuration > 0
                ? us.MaxDuration > us.DefaultURDuration ? us.DefaultURDuration : us.MaxDuration
                : us.DefaultURDuration);
        }
        // A maximum of zero or less means no configured limit, so expiry is bounded five years
        // ahead.
        maxExpireAt = us.MaxDuration <= 0 ? DateTime.Now.AddYears(5) : DateTime.Now.AddDays(us.MaxDuration);

        // DriveId is preferred over StorageId when both are known.
        if (DriveId != Guid.Empty || StorageId.HasValue)
        {
            // Related to storage space sharing policy
            var policy = DriveId != Guid.Empty ?
                GalsaRio.Common.Config.SettingsBase<Configuration>.Instance.Storages.FirstOrDefault(s => s.DriveId == DriveId).PolicySettings :
                GalsaRio.Common.Config.SettingsBase<Configuration>.Instance.Storages.FirstOrDefault(s => s.StorageSpaceId == StorageId.Value).PolicySettings;

            // These policy values replace the user settings read above; the number-of-uploads
            // flag, whitelist, size measure and OTP formats stay as the user settings gave them.
            IsSMSEnable = policy.EnableSMS;
            IsOtp = policy.RequestForFileUpload.OtpRequired;
            IsOtpNotRequired = !IsOtp;
            IsExpiryNotRequired = !policy.RequestForFileUpload.ExpireRequired;
            IsExternalSharingEnabled = policy.UploadRequests;
            IsFileSizeLimitNotRequired = policy.UploadRestrictionSize == 0;
            Notifications = policy.Notifications;
        }

        // The earliest allowed expiry is one hour from now.
        ShareOptions.MinExpireAt = DateTime.Now.AddHours(1);
        ShareOptions.MaxExpireAt = maxExpireAt;
        ShareOptions.ExpireAt = defaultExpireAt;
        ShareOptions.IsOtp = !IsOtpNotRequired;
        ShareOptions.IsNoExpiry = IsExpiryNotRequired;
        // A forced-on policy maps to notifications only and a forced-off policy to none. Any other
        // policy state defaults to custom notifications.
        ShareOptions.NotificationState = Notifications == PolicyNotificationState.ForceEnableNotification
                ? NotificationState.NotificationsOnly
                : Notifications == PolicyNotificationState.ForceDisableNotification
                    ? NotificationState.None
                    : NotificationState.Custom;
        // Upload limits and extensions come from user settings even when a drive policy was
        // applied above.
        if (ShareOptions is FileRequestOptionsItem opt)
        {
            opt.IsNoOfUploads = !IsNoOfUploadsNotRequired;
            opt.IsFileSizeLimit = !IsFileSizeLimitNotRequired;
            opt.MaxNoOfUploads = us.MaxUploadNumber;
            opt.MaxFileSize = us.MaxUploadFileSize;
            opt.FileExtensions = us.FileExtensions;
        }

        // Only an existing request, identified by its session, is loaded; in create mode the
        // window keeps the defaults set above.
        if (Mode == CreateShareWindowMode.Edit && !string.IsNullOrEmpty(Session))
        {
            await LoadFileRequestInfoAsync();

            if (Mode == CreateShareWindowMode.Edit && Recipients.Count > 0)
            {
                // force select recipient
                int selectedRecipient = SelectedRecipientIndex == -1 ? 0 : SelectedRecipientIndex;
                SelectedRecipientIndex = -1;
                SelectedRecipientIndex = selectedRecipient;
                // With a single recipient the selection handler is called directly, so its
                // options, such as the OTP flag, are applied.
                if (Recipients.Count == 1)
                {
                    SelectedUsersChangedExecute(Recipients[0]);
                }
            }
        }
    }

    public async System.Threading.Tasks.Task LoadFileRequestInfoAsync()
    {
        try
        {
            IsLoading = true;

            Recipients.Clear();
            // The blocking API call runs on a worker thread; a null result, which
            // LoadFileRequestInfo returns after logging a failure, leaves Recipients empty.
            var recipients = await Task.Run(() => LoadFileRequestInfo());
            if (recipients != null)
            {
                foreach (var rec in recipients)
                {
                    // Each user is rebuilt with the window's current OTP patterns, so later mobile
                    // checks use them.
                    UserItem user = new UserItem(this.OTPRegexps);
                    rec.User.CopyTo(user);
                    rec.User = user;
                    Recipients.Add(rec);
                    // ShareOptions is reassigned for each recipient, so the last loaded
                    // recipient's options become the window's options.
                    ShareOptions = rec.Options;
                }
            }
            // A new list copies the loaded recipients, so later adds and removes on Recipients do
            // not change it.
            _originalRecipients = new List<ShareRecipientItem>(this.Recipients);

            Loaded(null);
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }

    private List<ShareRecipientItem> LoadFileRequestInfo()
    {
        List<ShareRecipientItem> result = null;
        try
        {
            List<StorageSettings> storages = GalsaRio.Common.Config.SettingsBase<Configuration>.Instance.Storages;
            // Blocks on the API task and reads its response's Result; only requests with status
            // NEW become recipients.
            result = _fileRequestApi.GetFileRequest(Session).Result.Result
                .Where(r => r.Status == DorviVio.Windows.Common.EsShare.UploadRequestStatus.NEW)
                .ToList()
                .ConvertAll(ur =>
                {
                    if (!string.IsNullOrEmpty(ur.DriveName))
                    {
                        // Runs once per request, so the drive of the last request with a drive
                        // name wins; a name that matches no storage resets DriveId to Guid.Empty.
                        DriveId = storages.FirstOrDefault(s => s.Name == ur.DriveName)?.DriveId ?? Guid.Empty;
                    }

                    // RequestId and ShareId both carry the request id, and OTP counts as on
                    // whenever the request has a recipient mobile number.
                    return new ShareRecipientItem
                    {
                        User = new UserItem(this.OTPRegexps)
                        {
                            UserId = ur.RequestId,
                            Email = ur.RecipientEmail,
                            UserName = ur.RecipientName,
                            FullName = ur.RecipientName,
                            Mobile = ur.RecipientMobile,
                            RecipientType = RecipientType.External
                        },
                        Options = new FileRequestOptionsItem(this)
                        {
                                Title = ur.Session,
                                ExpireAt = ur.ExpireAt.ToLocalTime(),
                                IsNoExpiry = ur.NoExpiry,
                                FileExtensions = ur.FileExtensions,
                                NotificationState = ur.NotificationState == DorviVio.Windows.Common.EsShare.NotificationState.DoNotSend ? NotificationState.None : NotificationState.Custom,
                                IsNotifications = ur.NotificationState != DorviVio.Windows.Common.EsShare.NotificationState.DoNotSend,
                                IsOtp = !string.IsNullOrEmpty(ur.RecipientMobile),
                                RequestId = ur.RequestId,
                                ShareId = ur.RequestId
                        }
                    };
                }
                );
        }
        catch (Exception ex)
        {
            // Any failure, including a faulted API task, is logged and yields null rather than an
            // empty list.
            Logger.Error(ex);
        }
        return result;
    }

    protected override bool CheckNewRecipient(UserItem newRecipient)
    {
        if (base.CheckNewRecipient(newRecipient))
        {
            // When OTP is on, every recipient must have a mobile number; a recipient without one
            // is rejected and the user is shown why.
            if (ShareOptions.IsOtp && string.IsNullOrEmpty(newRecipient.Mobile))
            {
                View.ShowMessageBox(DorviVio.Windows.Explorer.Resources.LocaleStrings.Instance.RecipientHasNoMobile);
                return false;
            }
            return true;
        }
        return false;
    }

    protected override void SelectedUsersChangedExecute(object oSelectedItem)
    {
        base.SelectedUsersChangedExecute(oSelectedItem);
        if (oSelectedItem is ShareRecipientItem item)
        {
            // The flag holds the negation of the option's OTP value.
            IsOtpNotRequired = !item.Options.IsOtp;
        }
    }

    protected override string ResendEmailTask(GalsaRio.Common.Wpf.Utils.ProgressWindow wnd, CancellationToken ct, object parameter)
    {
        // The parameter is the request id, unboxed as int; without one, the generic error text is
        // returned at once.
        if (parameter == null)
        {
            return Common.LocaleStrings.Instance.CommonError;
        }

        // An empty string means success; any other value is the error message to show.
        string result = "";
        try
        {
            // Wait wraps task faults in an AggregateException, so the SoapHandlerException catch
            // below only sees errors thrown before the task is returned.
            _fileRequestApi.FileRequestResendEmails([ (int)parameter ]).Wait();
        }
        catch (SoapHandlerException ex)
        {
            handleApiError(ex, out result);
        }
        catch (AggregateException ex)
        {
            // SoapHandlerException entries are marked handled and set result; if any other
            // exception is inside, Handle rethrows an AggregateException holding those.
            ex.Handle(_ex =>
            {
                if (_ex is SoapHandlerException ex)
                {
                    return handleApiError(ex, out result);
                }
                return false;
            }
            );
        }
        return result;
    }

    /// <summary>
    /// Always returns true so AggregateException.Handle treats the error as handled; an empty error
    /// message falls back to the generic error text.
    /// </summary>
    private bool handleApiError(SoapHandlerException ex, out string message)
    {
        Logger.Error(ex);
        message = !string.IsNullOrEmpty(ex.ErrorMessage) ? ex.ErrorMessage : Common.LocaleStrings.Instance.CommonError;
        return true;
    }

    public override bool Validate()
    {
        // The non-short-circuit & runs the request options' validation even when the base
        // validation has already failed.
        return base.Validate() & FROptions.Validate();
    }
}
