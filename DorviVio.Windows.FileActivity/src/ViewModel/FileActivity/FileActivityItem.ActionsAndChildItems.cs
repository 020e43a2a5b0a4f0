/*
 * Keeps each item's queue of pending actions and its tree of child items, and derives its display
 * flags from Status. The head of fActions is the current action; MoveToNextAction shifts it into
 * fProcessedActions and raises change notifications by hand. Child items are subscribed when
 * added, so their Finished and AllChildItemsFinished events travel upward and a parent raises its
 * own AllChildItemsFinished when its whole subtree reports finished. RequestCancel either hands
 * in-progress work to a CancelRequested handler or marks the item Cancelled at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DorviVio.Windows.Common;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity;

public partial class FileActivityItem
{
    public DateTime? EndTime { get; set; }

    [DoNotNotify]
    [IgnoreAutoChangeNotification]
    public TimeSpan? Duration => EndTime != null && StartTime != null && EndTime > StartTime
        ? EndTime.Value.Subtract(StartTime.Value)
        : null;

    /// <summary>
    /// Gets ChildItems
    /// </summary>
    [DoNotNotify]
    [IgnoreAutoChangeNotification]
    public ReadOnlyCollection<FileActivityItem> ChildItems => _childItems.AsReadOnly();

    public bool HasChildItems => _childItems.Count > 0;

    [DoNotNotify]
    [IgnoreAutoChangeNotification]
    public CustomActionItem? CustomAction { get; set; }

    public bool IsSyncAction { get; set; }

    public bool IsFSW { get; set; }

    public bool IsQueue => Status == FileActivityStatus.InQueue;

    public bool IsRetrying => Status == FileActivityStatus.Retrying;

    public bool IsOperationQueue => Status == FileActivityStatus.Waiting;

    /// <summary>
    /// A Completed item that still has a queued next action counts as in progress, because it will
    /// go on to that action; Scanning and Finishing count through IsOperation.
    /// </summary>
    public bool IsProgress => Status is FileActivityStatus.Downloading or FileActivityStatus.Uploading || (Status == FileActivityStatus.Completed && HasNextAction) || Status == FileActivityStatus.Processing || IsOperation;

    public bool IsOperation => Status is FileActivityStatus.Scanning or FileActivityStatus.Finishing;

    /// <summary>
    /// Completed or Warning counts as done only when no further action is queued.
    /// </summary>
    public bool IsCompleted => (Status == FileActivityStatus.Completed || Status == FileActivityStatus.Warning) && !HasNextAction;
    
    public bool IsCancelled => Status == FileActivityStatus.Cancelled;

    public bool IsBroken => Status is FileActivityStatus.Cancelled or FileActivityStatus.Retrying or FileActivityStatus.Expired or FileActivityStatus.Failed;

    /// <summary>
    /// Retrying is broken but not finished, so a retrying item keeps its parent from reporting all
    /// children finished.
    /// </summary>
    public bool IsFinished => IsCompleted || Status == FileActivityStatus.Cancelled || Status == FileActivityStatus.Expired || Status == FileActivityStatus.Failed;

    public bool IsCancellable => IsQueue || IsProgress || IsRetrying;

    public bool IsClearable => Status is FileActivityStatus.Completed or FileActivityStatus.Warning or FileActivityStatus.Cancelled or FileActivityStatus.Expired or FileActivityStatus.Failed;

    public bool IsCanStartOffline { get; set; }

    public bool HasDownloadMenu => Action == FileActivityAction.Download && IsCompleted && !IsSyncAction;

    public FileActivityStatusData StatusData => CreateStatusData();

    /* -------------------------------------------------------------------- */

    [DoNotNotify]
    [IgnoreAutoChangeNotification]
    public FileActivityAction? NextAction => fActions.Count > 1 ? fActions.ElementAt(1) : null;

    public int ActionsCount => fActions.Count + fProcessedActions.Count;
    public bool HasAction => fActions.Count > 0;
    public bool HasNextAction => fActions.Count > 1;    
    public bool HasProcessedActions => fProcessedActions.Count > 0;

    #region Actions

    /// <summary>
    /// Advances only while another action remains, so the last action always stays as the current
    /// one; with [A, B] one call leaves [B] pending and [A] processed and returns true, and a
    /// second call returns false.
    /// </summary>
    public bool MoveToNextAction()
    {
        if (fActions.Count > 1)
        {
            fProcessedActions.Enqueue(fActions.Dequeue());

            UpdateActionIcon();
            // Dequeuing changes the action without any property setter, so these notifications are
            // raised explicitly.
            NotifyPropertyChangedServices.SignalPropertyChanged(this, "Action");
            NotifyPropertyChangedServices.SignalPropertyChanged(this, "ActionDescription");
            NotifyPropertyChangedServices.SignalPropertyChanged(this, "ActionIcon");

            return true;
        }

        return false;
    }

    public void AddAction(FileActivityAction action)
    {
        fActions.Enqueue(action);

        UpdateActionIcon();
    }

    public void AddActions(IEnumerable<FileActivityAction> actions)
    {
        // Unlike AddAction, this does not call UpdateActionIcon.
        actions.ToList().ForEach(a => fActions.Enqueue(a));
    }

    public void ClearActions()
    {
        // Empties both queues, so ActionsCount drops to zero and HasAction becomes false.
        fActions.Clear();
        fProcessedActions.Clear();
    }

    public bool IsContainsAction(FileActivityAction action)
    {
        return fActions.Contains(action);
    }

    public bool IsContainsProcessedAction(FileActivityAction action)
    {
        return fProcessedActions.Contains(action);
    }

    #endregion

    /* -------------------------------------------------------------------- */

    #region ChildItems

    public void AddChildItem(FileActivityItem item)
    {
        // These subscriptions are what let a child's completion reach this parent; ClearChildItems
        // removes them.
        item.Finished += ChildItem_Finished;
        item.AllChildItemsFinished += ChildItem_AllChildItemsFinished;

        _childItems.Add(item);
    }

    public void ClearChildItems()
    {
        try
        {
            _childItems.ForEach(i =>
            {
                i.Finished -= ChildItem_Finished;
                i.AllChildItemsFinished -= ChildItem_AllChildItemsFinished;
            });
            _childItems.Clear();
        }
        catch (Exception)
        {
            throw;
        }
    }

    public bool IsAllChildItemsFinished()
    {
        // An item with no children counts as having all children finished.
        if (_childItems.Count == 0) return true;

        // Recursive, so every descendant must be finished, not just the direct children.
        return _childItems.All(i => i.IsFinished && i.IsAllChildItemsFinished());
    }

    public bool IsAnyChildBroken()
    {
        if (_childItems.Count == 0) return false;

        // Broken includes Retrying, so a retrying grandchild makes this true.
        return _childItems.Any(i => i.IsBroken || i.IsAnyChildBroken());
    }

    public bool IsAnyChildCancelled()
    {
        if (_childItems.Count == 0) return false;

        return _childItems.Any(i => i.IsCancelled || i.IsAnyChildCancelled());
    }

    private void ChildItem_Finished(FileActivityItem childItem)
    {
        try
        {
            // Each handler detaches itself, so a given child's event reaches this parent only once
            // per subscription.
            childItem.Finished -= ChildItem_Finished;

            if (IsAllChildItemsFinished())
            {
                this.AllChildItemsFinished?.Invoke(this);
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    private void ChildItem_AllChildItemsFinished(FileActivityItem childItem)
    {
        try
        {
            childItem.AllChildItemsFinished -= ChildItem_AllChildItemsFinished;

            if (IsAllChildItemsFinished())
            {
                this.AllChildItemsFinished?.Invoke(this);
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    #endregion

    private void InvokeFinished()
    {
        try
        {
            // Finished is raised first; for an item without children IsAllChildItemsFinished is
            // true, so AllChildItemsFinished follows right after.
            this.Finished?.Invoke(this);

            if (IsAllChildItemsFinished())
            {
                this.AllChildItemsFinished?.Invoke(this);
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 请求取消
    /// </summary>
    public void RequestCancel()
    {
        try
        {
            // Work already in progress is left to the CancelRequested handler to stop; anything
            // else is marked Cancelled directly.
            if (IsProgress)
            {
                this.CancelRequested?.Invoke(this);
            }
            else
            {
                Status = FileActivityStatus.Cancelled;
            }
        }
        catch (Exception)
        {
            throw;
        }
    }
}
