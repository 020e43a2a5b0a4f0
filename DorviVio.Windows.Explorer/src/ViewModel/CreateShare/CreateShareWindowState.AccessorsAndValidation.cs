/*
 * Holds the create-share window's accessors, commands and validation. Setters for files,
 * recipients and share options store the new value and then re-run a check. The auto-complete
 * query setter empties the suggestions and starts a timer, and choosing an edited recipient stops
 * that timer and adds the recipient. A group row expands by inserting its members directly after
 * it, fetching them once over SOAP and caching them, and collapses by removing the rows that carry
 * its id. Validate raises ErrorsChanged for each failing property, and GetErrors supplies the
 * matching messages when asked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorviVio.Desktop.ApiClient;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Resources;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using NLog;
using LocaleStrings = DorviVio.Windows.Explorer.Resources.LocaleStrings;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare
{
  public partial class CreateShareWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel, ICancelableEditViewModel
  {
    #region Constructors

    static CreateShareWindowState()
    {
      // Runs once, before the type is first used, so every instance shares one logger.
      Logger = LogManager.GetCurrentClassLogger();
    }

    #endregion

    #region Messages

    private static string GetPleaseWaitString()
    {
      // The "as" cast yields null when the resource entry is missing or is not a string, so
      // callers may get null.
      return Application.Current.Resources["StringCreateSharePleaseWait"] as string;
    }

    private static string GetOtpString()
    {
      return Application.Current.Resources["StringOTP"] as string;
    }

    private static string GetDefaultOtpRegexString()
    {
      return Application.Current.Resources["StringDefaultOTPRegex"] as string;
    }

    private static string GetDeleteExternalRecipientString()
    {
      return Application.Current.Resources["StringDeleteExternalRecipient"] as string;
    }

    #endregion

    #region Models

    private ObservableCollection<StorageItem> GetFiles()
    {
      return _files;
    }

    private void SetFiles(ObservableCollection<StorageItem> value)
    {
      _files = value;
      // The field is assigned before the check runs, so the check sees the new collection.
      CheckLoadSharedFileInfo();
    }

    private ObservableCollection<ShareRecipientItem> GetRecipientItems()
    {
      return _recipients;
    }

    private void SetRecipientItems(ObservableCollection<ShareRecipientItem> value)
    {
      _recipients = value;
      CheckRecipients();
    }

    private List<ShareRecipientItem> GetOriginalRecipients()
    {
      return _originalRecipients;
    }

    private UserItem GetCurrentRecipient()
    {
      return CurrentUser;
    }

    private void SetCurrentRecipient(UserItem value)
    {
      CurrentUser = value;
    }

    private ShareOptionsItem GetShareOptionsItem()
    {
      return _shareOptions;
    }

    private void SetShareOptionsItem(ShareOptionsItem value)
    {
      _shareOptions = value;
      CheckShareOptions();
    }

    private UserItem GetSelectedUserItem()
    {
      return DefaultUser;
    }

    private void SetSelectedUserItem(UserItem value)
    {
      DefaultUser = value;
    }

    #endregion

    #region UI Properties

    private string GetNotificationMode()
    {
      // Only Suppress maps to "0"; every other state, including values added to the enum later,
      // falls through to "Auto".
      switch (Notifications)
      {
        case PolicyNotificationState.Suppress:
          return "0";
        default:
          return "Auto";
      }
    }

    private string GetNameFilter()
    {
      return Message;
    }

    private void SetNameFilter(string value)
    {
      Message = value;
    }

    private string GetEmailFilter()
    {
      return Subject;
    }

    private void SetEmailFilter(string value)
    {
      Subject = value;
    }

    private List<string> GetOtpRegexpList()
    {
      return Errors;
    }

    private UserItem GetEditedRecipient()
    {
      return _recipient;
    }

    private void SetEditedRecipient(UserItem value)
    {
      _recipient = value;
      // The auto-complete wait started by SetAutoCompleteQuery is stopped before the chosen
      // recipient is added.
      _autoCompleteTimer.Stop();
      AddRecipient(_recipient);
    }

    private string GetSearchText()
    {
      return SearchText;
    }

    private void SetSearchText(string value)
    {
      SearchText = value;
    }

    private ICommand GetCommand01() => ShareCommand;
    private void SetCommand01(ICommand value) => ShareCommand = value;

    private ICommand GetCommand02() => CancelCommand;
    private void SetCommand02(ICommand value) => CancelCommand = value;

    private ICommand GetCommand03() => EditCommand;
    private void SetCommand03(ICommand value) => EditCommand = value;

    private ICommand GetCommand04() => Command1;
    private void SetCommand04(ICommand value) => Command1 = value;

    private ICommand GetCommand05() => Command2;
    private void SetCommand05(ICommand value) => Command2 = value;

    private ICommand GetCommand06() => Command3;
    private void SetCommand06(ICommand value) => Command3 = value;

    private ICommand GetCommand07() => Command4;
    private void SetCommand07(ICommand value) => Command4 = value;

    private ICommand GetCommand08() => Command5;
    private void SetCommand08(ICommand value) => Command5 = value;

    private ICommand GetCommand09() => Command6;
    private void SetCommand09(ICommand value) => Command6 = value;

    private ICommand GetCommand10() => Command7;
    private void SetCommand10(ICommand value) => Command7 = value;

    private ICommand GetCommand11() => Command8;
    private void SetCommand11(ICommand value) => Command8 = value;

    private ICommand GetCommand12() => Command9;
    private void SetCommand12(ICommand value) => Command9 = value;

    private ICommand GetCommand13() => Command10;
    private void SetCommand13(ICommand value) => Command10 = value;

    private ICommand GetCommand14() => Command11;
    private void SetCommand14(ICommand value) => Command11 = value;

    private ICommand GetCommand15() => Command12;
    private void SetCommand15(ICommand value) => Command12 = value;

    private ICommand GetCommand16() => Command13;
    private void SetCommand16(ICommand value) => Command13 = value;

    private string GetAutoCompleteQuery()
    {
      return _autoCompleteQuery;
    }

    private void SetAutoCompleteQuery(string value)
    {
      _autoCompleteQuery = value;
      // The typed text is mirrored into the recipient's name, the old suggestions are replaced by
      // an empty collection, and the timer is restarted, so each new query begins from an empty
      // list.
      Recipient.FullName = value;
      AutoCompleteSource = new ObservableCollection<UserItem>();
      _autoCompleteTimer.Start();
    }

    private ObservableCollection<UserItem> GetAutoCompleteSource()
    {
      return Items;
    }

    private void SetAutoCompleteSource(ObservableCollection<UserItem> value)
    {
      Items = value;
    }

    private IView GetView()
    {
      return View2;
    }

    private void SetView(IView value)
    {
      View2 = value;
    }

    #endregion

    #region Construct user
    private UserItem CreateUserItem(UserToShareExtended e)
    {
      // The OTP patterns are passed to each new user item.
      return new UserItem(OTPRegexps)
      {
        FullName = e.Fullname,
        Email = e.Email,
        Mobile = e.Mobile,
        UserId = e.UserId,
        RecipientType = e.RecipientType
      };
    }
    #endregion

    #region Commands

    public void EditCancelCommand(object parameter)
    {
      RecipientEditCancel(parameter);
    }

    /// <summary>
    /// Cancel Edit Recipient
    /// </summary>
    /// <param name="parameter"></param>
    private void RecipientEditCancel(object parameter)
    {
      // The editing flag is cleared even when no row can be restored, which re-enables Cancel and
      // disables edit-cancel.
      IsRecipientEditing = false;
      // A non-DataGrid parameter or an empty selection gives null and leaves users unchanged; a
      // selected item of another type throws InvalidCastException.
      ShareRecipientItem item = (ShareRecipientItem)(parameter as DataGrid)?.SelectedItem;
      if (item != null)
      {
        // When EditorSavedUser is null, the name and mobile are set to null rather than kept.
        item.User.FullName = EditorSavedUser?.FullName;
        item.User.Mobile = EditorSavedUser?.Mobile;
      }
    }

    protected virtual void SelectedUsersChangedExecute(object oSelectedItem)
    {
      // Picking a row loads that recipient's options and user only outside Create mode. In
      // Create mode selection changes nothing here.
      if (Mode != CreateShareWindowMode.Create)
      {
        ShareRecipientItem item = oSelectedItem as ShareRecipientItem;
        if (null == item)
          return;
        ShareOptions = item.Options;
        SelectedUser = item.User;
      }
    }

    /// <summary>
    /// async void, so an exception from the group lookup could not reach the command that called
    /// this; it is logged here instead.
    /// </summary>
    protected virtual async void ShowUsersForGroup(object oSelectedItem)
    {
      try
      {
        await ShowUser4Group(oSelectedItem, Recipients, this, OTPRegexps, ShareOptions);
      }
      catch (Exception ex)
      {
        Logger.Error(ex, "Failed to show users for group.");
      }
    }

    /// <summary>
    /// Shows users from a group or hides them when they are already shown.
    /// </summary>
    /// <param name="oSelectedItem">A selected item.</param>
    /// <param name="recipients">A collection of recipients.</param>
    /// <param name="view">A window view.</param>
    /// <param name="OTPRegexps">OTP regular expresions.</param>
    /// <param name="shareOptions">Share options.</param>
    public static async Task ShowUser4Group(object oSelectedItem, ObservableCollection<ShareRecipientItem>
      recipients, IWaitableViewModel view, List<string> OTPRegexps = null, ShareOptionsItem shareOptions = null)
    {
      var selectedUser = oSelectedItem as ShareRecipientItem;
      // A parameter that is not a ShareRecipientItem makes selectedUser null and throws here; a
      // non-group row returns without toggling anything.
      if (!selectedUser.User.IsGroup)
        return;
      // The index is taken before any insert; members go in after it, so the group row stays at
      // idx for the toggle at the end.
      var idx = recipients.IndexOf(selectedUser);
      if (!selectedUser.User.IsShowMemebers)
      {
        List<UserToShareExtended> membersRecipients = null;
        // The cache is used only when it has entries; a null or empty cache causes a new fetch
        // each time.
        if (null == selectedUser.RecipientsCache || 0 == selectedUser.RecipientsCache.Count)
        {
          // The loading flag is cleared in finally, so it resets even when the fetch throws.
          view.IsLoadingFiles = true;
          try
          {
            membersRecipients = await Task.Run(() =>
            {
              // Result blocks a pool thread rather than the UI thread; a failed fetch surfaces as
              // an AggregateException.
              return ShareSoapHandler.Instance.GetUsersFromGroup(selectedUser.User.UserId, selectedUser.User.IsExternalEntity).Result;
            });
          }
          finally
          {
            view.IsLoadingFiles = false;
          }

          // Each member is stamped with the group's id so a later collapse can find its rows; the
          // fetched objects themselves are changed and then cached.
          membersRecipients = membersRecipients.Select(u =>
          {
            u.GroupId = selectedUser.User.UserId;
            return u;
          }).ToList();
          selectedUser.RecipientsCache = membersRecipients;
        }
        else
          membersRecipients = selectedUser.RecipientsCache;

        membersRecipients.ForEach(u =>
        {
          // Every member is inserted at idx + 1, so they end up in reverse order: members A, B, C
          // give rows group, C, B, A.
          recipients.Insert(idx + 1, new ShareRecipientItem()
          {
            User = new UserItem(OTPRegexps)
            {
              IsChecked = u.IsChecked,
              FullName = u.Username,
              Email = u.Email,
              Mobile = u.Mobile,
              UserId = u.UserId,
              GroupId = u.GroupId,
              RecipientType = u.RecipientType
            },
            Options = shareOptions
          });
        });
      }
      else
      {
        // ToList takes a snapshot so rows can be removed without changing the collection being
        // enumerated; every row with this group's id is removed.
        recipients.Where(u => u.User.GroupId == selectedUser.User.UserId).ToList().ForEach(u => recipients.Remove(u));
      }

      // Runs after both the expand and the collapse path, flipping the state read on the next
      // call.
      recipients[idx].User.IsShowMemebers = !recipients[idx].User.IsShowMemebers;
    }

    /// <summary>
    /// Edit-cancel and Cancel are exclusive: exactly one is enabled at a time.
    /// </summary>
    public bool IsCanEditCancel()
    {
      return IsRecipientEditing;
    }

    public bool IsCanCancel()
    {
      return !IsRecipientEditing;
    }
    #endregion

    #region Interface Overrides

    /// <summary>
    /// Validate Data.
    /// </summary>
    /// <returns></returns>
    public virtual bool Validate()
    {
      // All checks run instead of stopping at the first failure, so each failing property gets its
      // own ErrorsChanged event.
      bool result = true;

      // An empty recipient list is an error only in Create mode; in other modes it passes.
      if (Recipients.Count == 0 && Mode == CreateShareWindowMode.Create)
      {
        result = false;
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs("Recipients"));
      }

      if (IsShareTermsAndConditionsVisible && !IsShareTermsAndConditionsChecked)
      {
        result = false;
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs("IsShareTermsAndConditionsChecked"));
      }

      // The &= form still calls ShareOptions.Validate when result is already false, so the options
      // raise their own errors too.
      result &= ShareOptions.Validate();

      return result;
    }


    public virtual IEnumerable GetErrors(string propertyName)
    {
      // When there is no error an empty list is returned, never null.
      List<string> result = new List<string>();

      // decide whether recipient is already checked for having number of downloads > 0
      if (nameof(IsNumberOfDownloadRequired).Equals(propertyName))
        ErrorsChanged?.Invoke(ShareOptions, new DataErrorsChangedEventArgs(nameof(ShareOptions.NumberOfDownload)));

      // This uses the same condition as Validate, so the message appears exactly when Validate
      // flagged Recipients.
      if (nameof(Recipients).Equals(propertyName)
        && Recipients.Count == 0 && Mode == CreateShareWindowMode.Create)
        result.Add(LocaleStrings.Instance.StringNoRecipients);

      if (nameof(IsShareTermsAndConditionsChecked).Equals(propertyName) && IsShareTermsAndConditionsVisible && !IsShareTermsAndConditionsChecked)
        result.Add(LocaleStrings.Instance.StringNeedCheckShareTerms);

      return result;
    }

    #endregion
  }
}
