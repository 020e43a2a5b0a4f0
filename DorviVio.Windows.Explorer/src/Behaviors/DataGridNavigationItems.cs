/*
 * Keeps a keyboard cursor for a DataGrid that is separate from its selection, and stores its index
 * in MainWindowState.CurrentPosition. Ctrl+Up and Ctrl+Down move the cursor by swapping row styles
 * between two application resources. Ctrl+Space toggles selection of the row under the cursor. A
 * right-button release clears all row styles and selections, moves the cursor to the grid's
 * selected index and selects only the current row. A CurrentPosition of -1 means no cursor has
 * been placed yet.
 */
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.Behaviors
{
    public class DataGridNavigationItems : Behavior<DataGrid>
    {
        /// <summary>
        /// Both styles are looked up in application resources by key on each access.
        /// </summary>
        private static Style KeyboardUnSelectBackground
        {
            get => Application.Current.Resources["DataGridRowStyle"] as Style;
        }

        private static Style KeyboardSelectBackground
        {
            get => Application.Current.Resources["DataGridRowStyleKeyboardSelectBackground"] as Style;
        }

        /// <summary>
        /// Taken again from the grid's DataContext on each handled event, so the cursor lives in
        /// the view model and not in this behavior.
        /// </summary>
        private MainWindowState ViewModel { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewKeyDown += this.AssociatedObject_PreviewKeyDown;
            this.AssociatedObject.PreviewMouseUp += this.AssociatedObject_PreviewMowsDown;
        }

        private void SetCurrentPosition(DataGrid grid)
        {
            ViewModel = grid?.DataContext as MainWindowState;
            // On first use the cursor starts at the grid's SelectedIndex, which is itself -1 when
            // nothing is selected.
            if (ViewModel != null && ViewModel.CurrentPosition == -1)
            {
                ViewModel.CurrentPosition = grid?.SelectedIndex ?? 0;
            }
        }

        private void AssociatedObject_PreviewMowsDown(object sender, MouseButtonEventArgs e)
        {
            // Only right-button releases go on, and not when the press landed on a Border that has
            // a logical parent or on a Path shape.
            if ((e.OriginalSource as System.Windows.Controls.Border)?.Parent != null || e.OriginalSource is System.Windows.Shapes.Path || e.ChangedButton != MouseButton.Right)
                return;

            var grid = (sender as DataGrid);
            // Removes selection and the cursor style from each row; the loop ends at the first
            // item whose row container has not been generated.
            foreach (var item in grid?.Items)
            {
                try
                {
                    DataGridRow dr = grid?.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                    dr.IsSelected = false;
                    dr.Style = KeyboardUnSelectBackground;
                }
                catch (System.NullReferenceException) { break; }
            }
            ViewModel = grid?.DataContext as MainWindowState;
            // The cursor jumps to the grid's selected index at this point, so a later Ctrl+arrow
            // goes on from there.
            ViewModel.CurrentPosition = grid?.SelectedIndex ?? 0;
            var selectedDataGridRow = (DataGridRow)grid?.ItemContainerGenerator.ContainerFromItem(grid.CurrentItem);
            if (selectedDataGridRow == null)
                return;

            // Clears the selection, passes all items to the view model, then selects only the
            // current row, so exactly that row ends up selected.
            grid.UnselectAll();
            grid.UpdateDefaultStyle();
            ViewModel.SelectedFilesChanged.Execute(grid.Items);
            selectedDataGridRow.IsSelected = true;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                e.Handled = true;
                var grid = sender as DataGrid;
                SetCurrentPosition(grid);

                // Ctrl+Up, for example with the cursor at 3: row 3 gets the normal style, the
                // cursor becomes 2, and row 2 gets the highlight style. The cursor only moves if
                // row 3 is realized, and IsSelected is not touched.
                if (ViewModel.CurrentPosition > 0)
                {
                    var currentItem = grid?.ItemContainerGenerator.ContainerFromIndex(ViewModel.CurrentPosition) as DataGridRow;
                    if (currentItem != null)
                    {
                        currentItem.Style = KeyboardUnSelectBackground;
                        ViewModel.CurrentPosition--;
                    }

                    currentItem = grid?.ItemContainerGenerator.ContainerFromIndex(ViewModel.CurrentPosition) as DataGridRow;
                    if (currentItem != null)
                    {
                        currentItem.Style = KeyboardSelectBackground;
                        ScrollToItem(grid, currentItem);
                        // Returning here skips the Ctrl+Space check below, which reads the live
                        // keyboard state and not e.Key.
                        return;
                    }
                }
            }

            if (e.Key == Key.Down && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                e.Handled = true;
                var grid = sender as DataGrid;
                SetCurrentPosition(grid);

                // With 10 items the cursor stops at index 9; if the grid is null the lifted
                // comparison is false and nothing moves.
                if (ViewModel.CurrentPosition < grid?.Items?.Count - 1)
                {
                    var currentItem = grid?.ItemContainerGenerator.ContainerFromIndex(ViewModel.CurrentPosition) as DataGridRow;
                    if (currentItem != null)
                    {
                        currentItem.Style = KeyboardUnSelectBackground;
                        ViewModel.CurrentPosition++;
                    }

                    currentItem = grid?.ItemContainerGenerator.ContainerFromIndex(ViewModel.CurrentPosition) as DataGridRow;
                    if (currentItem != null)
                    {
                        currentItem.Style = KeyboardSelectBackground;
                        ScrollToItem(grid, currentItem);
                    }
                }
            }

            // Fires on any key press while Space and left Ctrl are both held down. It flips
            // IsSelected of the row under the cursor and takes away its highlight style.
            if (Keyboard.IsKeyDown(Key.Space) && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                e.Handled = true;
                var grid = sender as DataGrid;
                SetCurrentPosition(grid);
                var currentItem = grid?.ItemContainerGenerator.ContainerFromIndex(ViewModel.CurrentPosition) as DataGridRow;
                if (currentItem != null)
                {
                    currentItem.Style = KeyboardUnSelectBackground;
                    currentItem.IsSelected = !currentItem.IsSelected;
                    ScrollToItem(grid, currentItem);
                }
            }
        }

        /// <summary>
        /// Layout and scrolling are queued on the grid's dispatcher so the row is brought into view
        /// after the style change. Because the method is async void, callers do not wait for it.
        /// </summary>
        private async void ScrollToItem(DataGrid grid, DataGridRow dataGridRow)
        {
            await grid.Dispatcher.InvokeAsync(() => { grid.UpdateLayout(); grid.ScrollIntoView(dataGridRow.Item); });
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Removes the same two handlers that OnAttached added.
            this.AssociatedObject.PreviewKeyDown -= this.AssociatedObject_PreviewKeyDown;
            this.AssociatedObject.PreviewMouseUp -= this.AssociatedObject_PreviewMowsDown;
        }
    }
}
