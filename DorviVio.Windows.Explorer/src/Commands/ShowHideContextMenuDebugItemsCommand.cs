/*
 * Refreshes the visibility of debug-tagged entries in the context menu passed as the parameter.
 * Execute walks the menu's items through ProcessItems, which re-reads the Visibility binding of
 * each control whose Tag matches the StringDebug resource and recurses into visible menu items
 * that have children.
 */
using DorviVio.Windows.Preview;
using GalsaRio.PostSharp.Aspects;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using PostSharp.Patterns.Model;
using System.Windows;
using PostSharp.Patterns.Diagnostics;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Commands
{
    public class ShowHideContextMenuDebugItemsCommand : ICommand
    {
        [LazyLoad]
        private string TAG_DEBUG
        {
            get
            {
                return Application.Current.Resources["StringDebug"] as string;
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            ContextMenu contextMenu = parameter as ContextMenu;
            this.ProcessItems(contextMenu.Items);
        }

        private void ProcessItems(ItemCollection items)
        {
            foreach (Control item in items)
            {
                // Tags compare as text, ignoring case; a null Tag becomes an empty string.
                // UpdateTarget pulls the current source value, so the visibility follows it
                // without rebuilding the menu.
                if (TAG_DEBUG.Equals(item.Tag?.ToString() ?? "", StringComparison.InvariantCultureIgnoreCase))
                {
                    BindingExpression be = item.GetBindingExpression(UIElement.VisibilityProperty);
                    be.UpdateTarget();
                }

                MenuItem menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    // Visibility is checked after the refresh above, so a debug submenu that has
                    // just turned visible has its own items processed in the same pass.
                    if (menuItem.Visibility == Visibility.Visible)
                    {
                        // Process sub-items only if it is visible
                        if (menuItem.HasItems)
                        {
                            ProcessItems(menuItem.Items);
                        }
                    }
                }
            }
        }
    }
}
