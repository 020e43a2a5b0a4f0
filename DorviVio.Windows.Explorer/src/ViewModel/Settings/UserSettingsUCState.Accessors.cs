/*
 * Holds the settings screen's state behind paired private get/set methods, each calling a private
 * property that reads or writes one backing field, so data flows SetX → X → field and back. Two
 * static loaders pull a proxy-type list and an error message from the WPF application's resource
 * dictionary. Passwords go through supplier objects with null-conditional calls, so without a
 * supplier the getters return null and the setters do nothing. The database context and root path
 * come from helper objects on each call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.LocalStore;

namespace DorviVio.Windows.Explorer.ViewModel.Settings;

public partial class UserSettingsUCState
{
    /// <summary>
    /// Copies the string array stored under "ArrayProxyTypes" into a new list; if that resource is
    /// absent or not a string[], the as-cast yields null and the List constructor throws
    /// ArgumentNullException.
    /// </summary>
    private static List<string> LoadProxyTypes()
    {
        return new List<string>(Application.Current.Resources["ArrayProxyTypes"] as string[]);
    }

    /// <summary>
    /// Unlike LoadProxyTypes, a missing or non-string resource gives null here instead of an
    /// exception.
    /// </summary>
    private static string LoadAdLoginError()
    {
        return Application.Current.Resources["StringAdLoginError"] as string;
    }

    private string GetServerAddress()
    {
        return ServerAddress;
    }

    private void SetServerAddress(string value)
    {
        ServerAddress = value;
    }

    private string GetUserName()
    {
        return UserName;
    }

    private void SetUserName(string value)
    {
        UserName = value;
    }

    private string GetDomain()
    {
        return Domain;
    }

    private void SetDomain(string value)
    {
        Domain = value;
    }

    private bool GetRememberPassword()
    {
        return RememberPassword;
    }

    private void SetRememberPassword(bool value)
    {
        RememberPassword = value;
    }

    private List<string> GetProxyTypes()
    {
        return ProxyTypes;
    }

    private void SetProxyTypes(List<string> value)
    {
        ProxyTypes = value;
    }

    private int GetRetryCount()
    {
        return RetryCount;
    }

    private void SetRetryCount(int value)
    {
        RetryCount = value;
    }

    private string GetProxyHost()
    {
        return ProxyHost;
    }

    private void SetProxyHost(string value)
    {
        ProxyHost = value;
    }

    private string GetProxyPort()
    {
        return ProxyPort;
    }

    private void SetProxyPort(string value)
    {
        ProxyPort = value;
    }

    /// <summary>
    /// IsProxyEnabled2 is backed by isRefreshing, so this proxy flag and that field are one value.
    /// </summary>
    private bool GetIsProxyEnabled()
    {
        return IsProxyEnabled2;
    }

    private void SetIsProxyEnabled(bool value)
    {
        IsProxyEnabled2 = value;
    }

    private bool GetIsProxyAuthEnabled()
    {
        return IsProxyAuthEnabled;
    }

    private void SetIsProxyAuthEnabled(bool value)
    {
        IsProxyAuthEnabled = value;
    }

    private bool GetIsAutoUpdate()
    {
        return IsAutoUpdate;
    }

    private void SetIsAutoUpdate(bool value)
    {
        IsAutoUpdate = value;
    }

    private ObservableCollection<OAuthProviderInfoEx> GetOAuthProviders()
    {
        return OAuthProviders;
    }

    /// <summary>
    /// Swaps the collection reference itself; any holder of the previous instance keeps the old
    /// collection.
    /// </summary>
    private void SetOAuthProviders2(ObservableCollection<OAuthProviderInfoEx> value)
    {
        OAuthProviders = value;
    }

    private string GetDefaultFolder()
    {
        return DefaultFolder;
    }

    private void SetDefaultFolder(string value)
    {
        DefaultFolder = value;
    }

    /// <summary>
    /// Nothing is cached here: each call goes back to _dbContextHelper.DownloadsDb().
    /// </summary>
    private DownloadsDbContext GetDownloadsDb()
    {
        return _dbContextHelper.DownloadsDb();
    }

    /// <summary>
    /// Reads through the _commonService property, so a null commonService field gives a
    /// NullReferenceException.
    /// </summary>
    private string GetRootPath()
    {
        return _commonService.RootPath;
    }

    /// <summary>
    /// Returns null when no password supplier is set.
    /// </summary>
    private string GetPassword2()
    {
        return passwordSupplier?.GetPassword();
    }

    private void SetPassword(string value)
    {
        passwordSupplier?.SetPassword(value);
    }

    private string GetProxyPassword2()
    {
        return proxyPasswordSupplier?.GetProxyPassword();
    }

    /// <summary>
    /// Silently skipped when proxyPasswordSupplier is null, so the value is not kept anywhere else.
    /// </summary>
    private void SetProxyPassword(string value)
    {
        proxyPasswordSupplier?.SetProxyPassword(value);
    }

    private ICommand GetOpenCommand()
    {
        return OpenCommand;
    }

    private void SetOpenCommand(ICommand value)
    {
        OpenCommand = value;
    }

    /// <summary>
    /// SaveCommand2 reads and writes the cancelCommand field.
    /// </summary>
    private ICommand GetSaveCommand()
    {
        return SaveCommand2;
    }

    private void SetSaveCommand(ICommand value)
    {
        SaveCommand2 = value;
    }

    private ICommand GetResetCommand()
    {
        return ResetCommand;
    }

    private void SetResetCommand(ICommand value)
    {
        ResetCommand = value;
    }

    private ICommand GetTestCommand()
    {
        return TestCommand;
    }

    private void SetTestCommand(ICommand value)
    {
        TestCommand = value;
    }

    private ICommand GetRefreshCommand()
    {
        return RefreshCommand;
    }

    private void SetRefreshCommand(ICommand value)
    {
        RefreshCommand = value;
    }

    private ICommand GetRemoveCommand()
    {
        return RemoveCommand;
    }

    private void SetRemoveCommand(ICommand value)
    {
        RemoveCommand = value;
    }

    /// <summary>
    /// These properties only assign their fields, with no validation or change notification, so
    /// setting one does not refresh bound controls by itself.
    /// </summary>
    private bool IsAutoConnect
    {
        get { return isAutoConnect; }
        set { isAutoConnect = value; }
    }

    private bool IsAutoStart
    {
        get { return isAutoStart; }
        set { isAutoStart = value; }
    }

    /// <summary>
    /// ServerAddress and UserName are stored in pendingUrl and pendingUsername.
    /// </summary>
    private string ServerAddress
    {
        get { return pendingUrl; }
        set { pendingUrl = value; }
    }

    private string UserName
    {
        get { return pendingUsername; }
        set { pendingUsername = value; }
    }

    private string Domain
    {
        get { return domain; }
        set { domain = value; }
    }

    /// <summary>
    /// RememberPassword is backed by isSsoChecked.
    /// </summary>
    private bool RememberPassword
    {
        get { return isSsoChecked; }
        set { isSsoChecked = value; }
    }

    private bool CacheEnabled
    {
        get { return cacheEnabled; }
        set { cacheEnabled = value; }
    }

    /// <summary>
    /// NotifyEnabled reads and writes isProxyChecked, and SyncEnabled below reads and writes
    /// isSaveEnabled.
    /// </summary>
    private bool NotifyEnabled
    {
        get { return isProxyChecked; }
        set { isProxyChecked = value; }
    }

    private bool SyncEnabled
    {
        get { return isSaveEnabled; }
        set { isSaveEnabled = value; }
    }

    private List<string> ProxyTypes
    {
        get { return proxyTypeList; }
        set { proxyTypeList = value; }
    }

    private int RetryCount
    {
        get { return retryCount; }
        set { retryCount = value; }
    }

    /// <summary>
    /// ProxyHost is stored in lastAdLoginError, so setting a proxy host replaces whatever that
    /// field held, and the reverse.
    /// </summary>
    private string ProxyHost
    {
        get { return lastAdLoginError; }
        set { lastAdLoginError = value; }
    }

    /// <summary>
    /// ProxyPort is stored in lastDorviVioError, with the same sharing as ProxyHost.
    /// </summary>
    private string ProxyPort
    {
        get { return lastDorviVioError; }
        set { lastDorviVioError = value; }
    }

    private bool IsProxyEnabled2
    {
        get { return isRefreshing; }
        set { isRefreshing = value; }
    }

    /// <summary>
    /// IsProxyAuthEnabled shares its value with isProvidersLoaded.
    /// </summary>
    private bool IsProxyAuthEnabled
    {
        get { return isProvidersLoaded; }
        set { isProvidersLoaded = value; }
    }

    private bool IsAutoUpdate
    {
        get { return autoUpdate; }
        set { autoUpdate = value; }
    }

    /// <summary>
    /// IsLogEnabled is backed by isNotifying.
    /// </summary>
    private bool IsLogEnabled
    {
        get { return isNotifying; }
        set { isNotifying = value; }
    }

    private ObservableCollection<OAuthProviderInfoEx> OAuthProviders
    {
        get { return oAuthProviders; }
        set { oAuthProviders = value; }
    }

    /// <summary>
    /// IsOfflineMode shares its value with isLoginInProgress.
    /// </summary>
    private bool IsOfflineMode
    {
        get { return isLoginInProgress; }
        set { isLoginInProgress = value; }
    }

    private string DefaultFolder
    {
        get { return defaultFolder; }
        set { defaultFolder = value; }
    }

    /// <summary>
    /// Protected, unlike its neighbours, so subclasses can read and set errorsPresent directly.
    /// </summary>
    protected bool hasErrors
    {
        get { return errorsPresent; }
        set { errorsPresent = value; }
    }

    /// <summary>
    /// A property despite its field-style name; it wraps commonService.
    /// </summary>
    private CommonService _commonService
    {
        get { return commonService; }
        set { commonService = value; }
    }

    private ICommand OpenCommand
    {
        get { return openCommand; }
        set { openCommand = value; }
    }

    private ICommand SaveCommand2
    {
        get { return cancelCommand; }
        set { cancelCommand = value; }
    }

    /// <summary>
    /// ResetCommand uses the refreshCommand field, while RefreshCommand below uses logoutCommand,
    /// so the two names do not share storage.
    /// </summary>
    private ICommand ResetCommand
    {
        get { return refreshCommand; }
        set { refreshCommand = value; }
    }

    /// <summary>
    /// TestCommand is backed by loginCommand.
    /// </summary>
    private ICommand TestCommand
    {
        get { return loginCommand; }
        set { loginCommand = value; }
    }

    private ICommand RefreshCommand
    {
        get { return logoutCommand; }
        set { logoutCommand = value; }
    }

    /// <summary>
    /// RemoveCommand is backed by browseCommand.
    /// </summary>
    private ICommand RemoveCommand
    {
        get { return browseCommand; }
        set { browseCommand = value; }
    }
}
