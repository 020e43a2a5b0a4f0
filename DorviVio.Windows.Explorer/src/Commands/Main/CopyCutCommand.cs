/*
 * Fills a shared clipboard model with the selected items for a later paste, tagged with copy or
 * cut mode. The parameter is a list holding the clipboard model, then an optional list of storage
 * items, then an optional list of shared items. Storage items win when both lists are present. A
 * selection containing any item from a user backup storage is refused, and the model is left as it
 * was.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorviVio.Windows.Explorer.ViewModel.Main;
using _VM = DorviVio.Windows.Explorer.ViewModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;

namespace DorviVio.Windows.Explorer.Commands.Main
{
    public class CopyCutCommand : ICommand
    {
        public ClipboardMode Mode { get; set; }

        public event EventHandler CanExecuteChanged;

        public CopyCutCommand(ClipboardMode mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// With no argument the command works in copy mode.
        /// </summary>
        public CopyCutCommand() : this(ClipboardMode.Copy)
        {
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (parameter is IList<object> items)
            {
                ClipboardItem clipboardItem = items.Count > 0 ? items[0] as ClipboardItem : null;
                if (clipboardItem == null)
                    return;

                // A missing position or an element of the wrong type becomes null and is treated
                // as an empty list.
                IList<object> storageItems = items.Count > 1 ? items[1] as IList<object> : null;

                IList<object> sharedItems = items.Count > 2 ? items[2] as IList<object> : null;


                // Do not copy/cut item(s) if current storage is user's backup
                if (storageItems?.Cast<object>()?.Any(i => i is StorageItem _i && _i.Root?.StorageInfo?.IsUserBackup == true) == true)
                    return;

                // Old contents are cleared even when both lists turn out empty; in that case the
                // model ends up empty and Mode keeps its previous value.
                clipboardItem.IsSystemClipboardHasData = false;
                clipboardItem.Items.Clear();
                clipboardItem.SharedItems.Clear();

                if (storageItems?.Count > 0)
                {
                    clipboardItem.Mode = Mode;
                    // The typed foreach casts each element, so an element that is not a
                    // StorageItem throws InvalidCastException after the earlier elements were
                    // already added.
                    foreach (StorageItem item in storageItems)
                    {
                        clipboardItem.Items.Add(item);
                    }
                }
                else if (sharedItems?.Count > 0)
                {
                    clipboardItem.Mode = Mode;
                    foreach (_VM.SharedFiles.SharedFileItem item in sharedItems)
                    {
                        clipboardItem.SharedItems.Add(item);
                    }
                }
            }
        }
    }
}
