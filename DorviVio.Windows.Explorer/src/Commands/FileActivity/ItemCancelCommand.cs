/*
 * Cancels a cancellable file activity item after the user confirms. The item's title is shortened
 * for the prompt, and only a Yes answer asks the application's file activity handler to remove the
 * item from its queue.
 */
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using GalsaRio.Log;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands.FileActivity
{
    class ItemCancelCommand : ICommand
    {
        private IView view;

        public ItemCancelCommand(IView view)
        {
            this.view = view;
        }

#pragma warning disable CS0067
        public event EventHandler CanExecuteChanged;
#pragma warning restore CS0067

        /// <summary>
        /// Always returns true, so the command stays enabled; which items can be cancelled is
        /// decided in Execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        [Log(AttributeExclude = true)]
        public void Execute(object parameter)
        {
            // Parameters that are not a FileActivityItem, and items that cannot be cancelled, are
            // ignored without any message.
            if (parameter is FileActivityItem faItem && faItem.IsCancellable)
            {
                var title = faItem.StorageItem.Title;

                var lines = title.Split('\n');
                if (lines.Length > 20)
                {
                    title = string.Join("\n", lines.Take(15)) + "\n...\n" + lines[lines.Length - 1];
                }
                else if (title.Length > 500)
                {
                    title = title.Substring(0, 500) + "...";
                }

                // The dialog's default is No, so only an explicit Yes removes the item.
                if (view.ShowMessageBox(string.Format("Are you sure to cancel - {0} ?", title),
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    DorviVio.Windows.Explorer.App.Instance.FileActivityHandler.RemoveFromQueue(faItem, true);
                }
            }
        }
    }
}
