/*
 * Re-queues a broken file activity item after the user confirms. If no handler task already holds
 * the item, its failure count and failure kind are reset and its status returns to InQueue.
 * Otherwise an error is logged. Any exception is logged and shown to the user in an error box.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GalsaRio.Log;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.FileActivity
{
    class ItemRetryCommand : ICommand
    {
        private IView view;

        public ItemRetryCommand(IView view)
        {
            this.view = view;
        }

#pragma warning disable CS0067
        public event EventHandler CanExecuteChanged;
#pragma warning restore CS0067

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            try
            {
                // The conditions short-circuit, so the dialog appears only for a broken
                // FileActivityItem. Unlike the cancel prompt, the title is shown at full length.
                if (parameter is FileActivityItem faItem
                    && faItem.IsBroken
                    && view.ShowMessageBox(string.Format("Are you sure to retry - {0} ?", faItem.StorageItem.Title),
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // Tasks are matched with ==. A match means the handler is already processing
                    // this item, so its state must not be reset underneath it.
                    var task = DorviVio.Windows.Explorer.App.Instance.FileActivityHandler.TaskItems.FirstOrDefault(t => t.Item == faItem);
                    if (task == null)
                    {
                        // With the attempt counter back at zero, the retry starts with no failures
                        // counted against it.
                        faItem.FailedAttempts = 0;
                        // The schedule is pushed to DateTime.MaxValue and the status back to InQueue,
                        // clearing every trace of the earlier failures.
                        faItem.NextAttempTime = DateTime.MaxValue;
                        faItem.FailureKind = FileActivityFailureKind.Generic;
                        faItem.Status = FileActivityStatus.InQueue;
                    }
                    else
                    {
                        // The user gets no message here, so answering Yes has no visible effect.
                        Logger.Error("Already processing item: task - {0}", task);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the dialog, the task lookup or the property setters all end up
                // here.
                Logger.Error(ex, "Failed to execut file activity item cancel request.");
                view.ShowMessageBox(ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
