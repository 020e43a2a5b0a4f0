/*
 * Handles the share window's recipient list. Adding a recipient replaces entries it covers,
 * removing a group also drops its members, and a resend runs on a progress window's worker while
 * the UI thread awaits the result. Editing is only entered for a single external recipient outside
 * Edit mode, and the recipient's values are saved first.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Explorer.Interfaces;
using System.Windows.Controls;
using DorviVio.Windows.Common.EsShare2;
using System.Windows;
using System.Windows.Threading;
using GalsaRio.Common.Wpf.Utils;

namespace DorviVio.Windows.Explorer.ViewModel.CreateShare;

public partial class CreateShareWindowState : INotifyDataErrorInfo, IWaitableViewModel, ICancelableViewModel,
    ICancelableEditViewModel
{
    #region Protected Methods

    protected void AddRecipient(UserItem newRecipient)
    {
        // A recipient that fails the check is ignored and the input stays as typed.
        if(!CheckNewRecipient(newRecipient))
            return;

        // Entries the new recipient supersedes are dropped: members of a group being added (adding
        // group 5 removes rows whose GroupId is 5) and an external row with the same email.
        var forDelete = Recipients.Where(r => (r.User.IsGroup && r.User.GroupId == newRecipient.UserId) || (r.User.IsExternal && r.User.Email == newRecipient.Email))
                                  .ToList();
        // The matches are materialized with ToList first, because removing from Recipients while
        // the query still enumerates it would throw.
        foreach(var fd in forDelete)
        {
            Recipients.Remove(fd);
        }

        // A fresh UserItem is stored because the fields of newRecipient are cleared just below; the
        // options are a copy, as in Edit mode the window's options are those of the recipient picked.
        Recipients.Add(new ShareRecipientItem
        {
            User = new UserItem(OTPRegexps) { FullName = newRecipient.FullName, Email = newRecipient.Email,
                                              Mobile = newRecipient.Mobile, UserId = newRecipient.UserId,
                                              RecipientType = newRecipient.RecipientType },
            Options = _shareOptions.Clone()
        });
        // Resetting the bound item and the query empties the picker for the next entry.
        newRecipient.FullName      = "";
        newRecipient.Email         = "";
        newRecipient.Mobile        = "";
        newRecipient.UserId        = 0;
        newRecipient.RecipientType = RecipientType.Internal;
        AutoCompleteQuery          = "";

        // Raising ErrorsChanged makes the view re-read validation errors for Recipients, which may
        // change once the list has an entry.
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Recipients)));
    }

    protected virtual async void ResendEmail(ShareRecipientItem recipient)
    {
        // The resend runs in a progress window; the server resends by share id, which the
        // recipient's options hold.
        var wnd = new ProgressWindow(true, View?.Window);
        wnd.SetProgressMode(true);
        // The share id goes to ResendEmailTask as its parameter. The string that task returns is
        // an error text, or empty on success.
        var result = await wnd.StartProgressTask<string>(null, Application.Current.Dispatcher, recipient.Options?.ShareId, null, ResendEmailTask, null);

        {
            // A null or empty result means success, so nothing is shown.
            switch(result)
            {
                case string message when !string.IsNullOrEmpty(message):
                {
                    View.ShowMessageBox(message!);
                }
                    break;
            }
            // This runs whether or not an error message was shown.
            recipient.NotifyEmailResent();
        }
    }

    protected virtual string ResendEmailTask(ProgressWindow wnd, CancellationToken ct, object? parameter)
    {
        // With no share id there is nothing to resend, so the generic error text is returned.
        if(parameter == null)
            return LocaleStrings.Instance.CommonError;

        // The message stays empty unless a SOAP error sets it, and empty means success to the
        // caller.
        string? message = "";
        try
        {
            var taskResendEmail = _shareApi.ShareResendEmails(new [] { (int)parameter });
            // Wait blocks the worker thread, and a failure inside the task arrives wrapped in an
            // AggregateException.
            taskResendEmail.Wait();
        }
        catch(SoapHandlerException ex)
        {
            handleApiError(ex, out message);
        }
        catch(AggregateException ae)
        {
            // SOAP errors are marked handled and set the message; if there are several, the last
            // one wins. Any other inner exception makes Handle throw again.
            ae.Handle(_ =>
            {
                if(_ is SoapHandlerException ex)
                    return handleApiError(ex, out message);

                return false;
            });
        }

        return message;
    }

    /// <summary>
    /// Logs the error and prefers the server's text. It returns true so AggregateException.Handle
    /// counts the exception as handled.
    /// </summary>
    private bool handleApiError(SoapHandlerException ex, out string message)
    {
        Logger.Error(ex);
        message = !string.IsNullOrEmpty(ex.ErrorMessage) ? ex.ErrorMessage : LocaleStrings.Instance.CommonError;
        return true;
    }

    /// <summary>
    /// When a group is removed, its members go too: rows whose GroupId equals the group's UserId.
    /// </summary>
    protected void RemoveRecipient(ShareRecipientItem recipient)
    {
        var r = recipient;
        Recipients.Remove(r);
        if(r.User.IsGroup)
        {
            var forDelete = Recipients.Where(r => r.User.GroupId == recipient.User.UserId).ToList();
            foreach(var fd in forDelete)
                Recipients.Remove(fd);
        }
    }

    protected virtual void RecipientEditExecute(object parameter)
    {
        // Recipient editing is refused in Edit mode and for anything that is not a DataGrid.
        if(Mode == CreateShareWindowMode.Edit || parameter == null || parameter is not DataGrid)
            return;
        var grid = parameter as DataGrid;
        ShareRecipientItem selectedRecipient = null;
        // Only a single selected row can be edited.
        if(grid.SelectedItems.Count == 1)
        {
            selectedRecipient = grid.SelectedItem as ShareRecipientItem;
            // Здесь нечего редактировать если выбран  не внешний пользователь
            if(selectedRecipient == null || !selectedRecipient.User.IsExternal)
                return;
            // Сейчас будем входить в режим редактирования
            IsRecipientEditing = true;
            // Перед этим сохраним данные получателя
            EditorSavedUser    = new UserItem(null);
            selectedRecipient.User.CopyTo(EditorSavedUser);
        }
    }

    /// <summary>
    /// Commit only leaves edit mode and does not use EditorSavedUser.
    /// </summary>
    private void RecipientEditCommit(object parameter)
    {
        IsRecipientEditing = false;
    }

    #endregion
}
