/*
 * Restores selected recycle-bin entries through the recycle bin API and records which of them came
 * back. A first call is made with its third argument false. A SoapHandlerException, whether thrown
 * directly or inside an AggregateException, goes to one shared handler. For error code -607 that
 * handler asks the user a yes/no question and, on yes, repeats the call with true. Any other code
 * keeps the partial result and shows the error. If the server returns a non-empty operation id,
 * the task follows that operation and takes its final result code. The successful URLs are then
 * added to the item's SuccessItems.
 */
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.EsShare2;
using DorviVio.Windows.Common.Exceptions;
using DorviVio.Windows.Common.Interfaces.ApiClient;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.FileActivity.Interfaces;
using DorviVio.Windows.FileActivity.Tasks;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using DorviVio.Windows.Explorer.ViewModel.FileActivity;
using GalsaRio.Common.Utils;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Windows;

namespace DorviVio.Windows.Explorer.Tasks;

public class RestoreRecycleBinItemsTask : FileActivityTask
{
    private readonly IRecycleBinApi _recycleBinApi;
    private readonly IOperationsApi _operationsApi;
    private readonly IApplication _application;
    private readonly IMessenger _messenger;

    public RestoreRecycleBinItemsTask(IRecycleBinApi recycleBinApi, IOperationsApi operationsApi, IApplication application, IMessenger messenger, FileActivityItem item) : base(item)
    {
        _recycleBinApi=recycleBinApi;
        _operationsApi=operationsApi;
        _application=application;
        _messenger=messenger;
    }
    protected override void Process()
    {
        Item.Status = FileActivityStatus.Processing;
        Item.ProgressPercent = 0;

        //get parameters
        var rrbi = Item as RestoreRecycleBinItemsFileActivityItem;
        // The item must be a RestoreRecycleBinItemsFileActivityItem; any other type makes rrbi
        // null and this line throws.
        var selectedItems = rrbi!.RecycleBinItems;
        var recycleBinItems = selectedItems.Select(item => new RBFileInfo()
        {
            Id = item.Id,
            ServerPath = item.FileUrl,
            IsFolder = item.IsFolder
        }).ToArray();

        var success = false;
        string[]? successItems = null;
        PartialYesNoSoapResult? rrbiRes = null;

        // The lambda writes to the captured success, successItems and rrbiRes, so the later steps
        // see what the handler left there.
        Func<SoapHandlerException, bool> handleApiError = (SoapHandlerException shex) =>
        {
            if (shex.ErrorCode == -607)
            {
                // The message names only the first selected item, even when several items were
                // restored.
                var dest = selectedItems?.FirstOrDefault()?.Title;
                string msg = shex.ErrorMessage ?? string.Format(Resources.LocaleStrings.Instance.StringFileAlreadyExistInDestination, dest);
                if (dest != null && msg.IndexOf(dest) == -1)
                {
                    // Inserts the name before the message's last character: "File exists." with
                    // dest "report.docx" becomes "File exists - report.docx.".
                    msg = msg.Substring(0, msg.Length - 1) + " - " + dest + msg.Substring(msg.Length - 1);
                }

                bool confirm = false;
                // confirm is read right after this call, so the answer counts only if the callback
                // has run by then.
                _application.DispatchToView(true, (view) =>
                {
                    confirm = view.ShowMessageBox(msg, Common.MessageBoxEs.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes;
                });

                if (confirm)
                {
                    rrbiRes = _recycleBinApi.RestoreRecycleBinItems(rrbi.StorageName, recycleBinItems, true).Result;
                    success = rrbiRes.IsSuccess;
                    successItems = rrbiRes.SuccessItems;
                }
            }
            else
            {
                // The exception's attached result may hold partial success, so items the server
                // restored before failing are still recorded.
                rrbiRes = shex.Result as PartialYesNoSoapResult;
                successItems = rrbiRes?.SuccessItems;

                string msg = shex.ErrorMessage??Common.LocaleStrings.Instance.NetworkError;
                _application.DispatchToView(true, (view) =>
                {
                    view.ShowMessageBox(msg, Common.MessageBoxEs.Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                });
            }

            // Always true, so AggregateException.Handle treats every SoapHandlerException as
            // handled. The lambda below returns false for other exceptions, and Handle rethrows
            // those wrapped in a new AggregateException.
            return true;
        };

        // If cancellation was requested, the task returns before any server call, and progress is
        // never set to 100.
        if (cancellationTokenSource.IsCancellationRequested) return;

        //process
        try
        {
            rrbiRes = _recycleBinApi.RestoreRecycleBinItems(rrbi.StorageName, recycleBinItems, false).Result;
            success = rrbiRes.IsSuccess;
            successItems = rrbiRes.SuccessItems;

        }
        catch (SoapHandlerException shex)
        {
            handleApiError(shex);
        }
        catch (AggregateException ax)
        {
            ax.Handle((_ex) =>
            {
                if (_ex is SoapHandlerException shex)
                {
                    return handleApiError(shex);
                }
                return false;
            });
        }

        if (rrbiRes!=null)
        {
            if (rrbiRes.OperationId!=null)
            {
                if (rrbiRes.OperationId.Value != Guid.Empty)
                {
                    // If the operation is not reported finished, success keeps the value from the
                    // first call. If it is finished, a ResultCode of 0 in the operation's result
                    // sets success to true, and any other code sets it to false.
                    var lastres = ProcessOperation(rrbiRes.OperationId.Value);

                    if (lastres.IsFinished)
                    {
                        var res = _operationsApi.GetOperationResult(rrbiRes.OperationId.Value).Result;

                        success = res.Result.ResultCode == 0;
                    }
                }
            }
        }

        // All items are recorded when success is true. Otherwise only items whose FileUrl is in
        // successItems are recorded. With three items, success false and successItems holding only
        // the second URL, just that URL is added, and a null successItems adds nothing.
        foreach (var item in rrbi.RecycleBinItems)
        {
            //skip unsuccessful
            if(!success)
            {
                if (successItems == null || !successItems.Contains(item.FileUrl))
                {
                    continue;
                }
            }
            rrbi.SuccessItems.Add(item.FileUrl);
        }

        //finish
        if (!cancellationTokenSource.IsCancellationRequested) 
            Item.ProgressPercent = 100;
    }
}
