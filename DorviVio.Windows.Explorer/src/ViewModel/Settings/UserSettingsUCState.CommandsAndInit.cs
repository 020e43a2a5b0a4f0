/*
 * Builds the user settings view model's change detection, command slots and initial state.
 * Initialize copies the stored user settings and shared proxy settings into the bound properties,
 * putting FAKE_PSWD in place of any saved password, and then starts provider setup through
 * InitProviders. ImportantFieldsChanged compares the edited connection and proxy fields with the
 * stored values, and IsAnyFieldsChanged adds the notification and auto-start toggles to that
 * result. Both flags are excluded from automatic notification, so Initialize and the password
 * handlers signal them by hand.
 */
#pragma warning disable CA1416
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using GalsaRio.Common.ActiveDirectory;
using GalsaRio.Common.Config;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.Explorer.ViewModel.Settings;

/// <summary>
/// usersettings uc 的ViewModel
/// </summary>
public partial class UserSettingsUCState : INotifyDataErrorInfo
{
    #region Properties

    /// <summary>
    /// Reads and writes go through GetProxyPassword2 and SetProxyPassword instead of a backing
    /// field, and neither notification mechanism tracks it.
    /// </summary>
    [DoNotNotify]
    [IgnoreAutoChangeNotification]
    protected string ProxyPassword { get => GetProxyPassword2(); set => SetProxyPassword(value); }

    [DoNotNotify]
    [IgnoreAutoChangeNotification]
    public bool ImportantFieldsChanged
    {
        get
        {
            var settings = GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance
                .UserSettings;
            var commonSettings = GalsaRio.Common.Config.SettingsBase<CommonSettings>.Instance;
            // Inputs are trimmed and null becomes "", so Equals can be called on them; a stored
            // Proxy.Username is coalesced the same way, so an empty box matches a null stored
            // name.
            var url = Url?.Trim() ?? "";
            var userId = Username?.Trim() ?? "";
            var pswd = Password ?? "";
            var proxyUrl = ProxyUrl?.Trim() ?? "";
            var proxyUserId = ProxyUsername?.Trim() ?? "";
            var proxyPswd = ProxyPassword ?? "";
            // A password equal to FAKE_PSWD is still the mask from Initialize and counts as
            // unchanged. Username and password are compared only when SSO is off. The proxy URL is
            // compared only at index 2, and proxy credentials are skipped at index 1. For example,
            // with index 1 both stored and selected, editing the proxy username returns false.
            // URLs ignore case, but usernames do not.
            var isChanged =
                false
                || !url.Equals(settings.Url, StringComparison.InvariantCultureIgnoreCase)
                || IsSSO != settings.IsUsingAD
                || !IsSSO && !userId.Equals(settings.UserName)
                || !IsSSO && !pswd.Equals(FAKE_PSWD) && !pswd.Equals(settings.Password)
                || ProxyTypeIndex != (int)commonSettings.Proxy.Type
                || ProxyTypeIndex == 2 &&
                !proxyUrl.Equals(commonSettings.Proxy.Url, StringComparison.InvariantCultureIgnoreCase)
                || ProxyTypeIndex != 1 &&
                IsProxyUseDefaultCredentials != commonSettings.Proxy.UseDefaultCredentials
                || ProxyTypeIndex != 1 &&
                !IsProxyUseDefaultCredentials && !proxyUserId.Equals(commonSettings.Proxy.Username ?? "")
                || ProxyTypeIndex != 1 &&
                !IsProxyUseDefaultCredentials && !proxyPswd.Equals(FAKE_PSWD) &&
                !proxyPswd.Equals(commonSettings.Proxy.PasswordDecrypted);
            return isChanged;
        }
    }

    [DoNotNotify]
    [IgnoreAutoChangeNotification]
    public bool IsAnyFieldsChanged
    {
        get
        {
            var configuration = GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance;
            // The toggles are checked only while nothing important has changed. With no connection
            // edits and only notifications flipped, the result is true.
            var isChanged = ImportantFieldsChanged;
            if (!isChanged)
                isChanged |= configuration.UserSettings.ShowNotifications != IsShowNotifications;
            if (!isChanged)
                isChanged |= configuration.UserSettings.ShowMainWindow != IsAutoStartWhenLogon;
            return isChanged;
        }
    }

    #endregion

    #region Events

    /// <summary>
    /// In this file, ErrorsChanged is raised only when the password changes.
    /// </summary>
    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    #endregion

    #region Commands

    /// <summary>
    /// The setters are protected, so only this class or a derived class assigns the commands.
    /// </summary>
    public ICommand LoadedCommand { get; protected set; }

    public ICommand CancelCommand { get; protected set; }

    public ICommand SaveCommand { get; protected set; }

    public ICommand RefreshSettingsCommand { get; protected set; }

    public ICommand OAuthLoginCommand { get; protected set; }

    public ICommand SetOAuthProvidersCommand { get; protected set; }

    #endregion

    #region Event handlers

    /// <summary>
    /// Raising ErrorsChanged for PwdFakeField makes the binding validate that field again. The
    /// proxy password handler below does not do this.
    /// </summary>
    private void PasswordSupplier_PasswordChanged()
    {
        NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(ImportantFieldsChanged));
        NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsAnyFieldsChanged));
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(PwdFakeField)));
    }

    private void ProxyPasswordSupplier_ProxyPasswordChanged()
    {
        NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(ImportantFieldsChanged));
        NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsAnyFieldsChanged));
    }

    #endregion

    #region Methods

    private void Initialize()
    {
        var settings = GalsaRio.Common.Config.SettingsBase<DorviVio.Windows.Common.Config.Configuration>.Instance.UserSettings;
        Url = settings.Url;
        // The server's policy (EditableWS, set by AutoProvisionTask) decides once a sign-in is
        // stored; until then the address has to be typed.
        IsUrlEditable = settings.EditableWS || !settings.IsConfigured;
        // The SSO option is offered only when both checks pass.
        IsSSOEnabled = _soapManager.IsV12 && _adConnectionValidator.IsSsoAvailable;
        IsSSO = settings.IsUsingAD;
        IsOAuth = settings.IsOAuth;
        Username = settings.UserName;
        // The stored password is never put in the box, only the placeholder.
        Password = string.IsNullOrEmpty(settings.Password) ? "" : FAKE_PSWD;

        var commonSettings = GalsaRio.Common.Config.SettingsBase<CommonSettings>.Instance;
        ProxyTypeItems = sArrayProxyTypes;
        // The combo index and the stored proxy Type are compared as integers here and in
        // ImportantFieldsChanged.
        ProxyTypeIndex = (int)commonSettings.Proxy.Type;
        ProxyUrl = commonSettings.Proxy.Url;
        ProxyUsername = commonSettings.Proxy.Username;
        ProxyPassword = string.IsNullOrEmpty(commonSettings.Proxy.Password) ? "" : FAKE_PSWD;
        IsProxyUseDefaultCredentials = commonSettings.Proxy.UseDefaultCredentials;
        // Index 0 turns proxy editing off.
        IsProxyEnabled = ProxyTypeIndex > 0;
        IsShowNotifications = settings.ShowNotifications;
        IsAutoStartWhenLogon = settings.ShowMainWindow;
        DorviVioError = "";
        // Signalled explicitly because both flags opt out of automatic change notification.
        NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(ImportantFieldsChanged));
        NotifyPropertyChangedServices.SignalPropertyChanged(this, nameof(IsAnyFieldsChanged));

        InitProviders();
    }

    #region OAuth

    protected virtual void InitProviders()
    {
        SetOAuthProviders(null);
    }


    /// <summary>
    /// The base version only awaits a 1 ms delay. Because it is async void, InitProviders cannot
    /// wait for it to finish.
    /// </summary>
    protected virtual async void SetOAuthProviders(object state)
    {
        await Task.Delay(1);
    }

    #endregion

    /// <summary>
    /// Loading the view sets hasErrors to true.
    /// </summary>
    private void Loaded(object parameter) => hasErrors = true;

    #endregion
}
