/*
 * Code-behind for the explorer main window. It binds the folder tree, file grid, icon list,
 * breadcrumb and task queue to properties of the DataContext view model, and binds taskbar
 * progress to that view model too. When the file grid loads, it restores column layout and sorting
 * from UiSettings after a pause and starts watching two breadcrumb flags. Those flags swap the
 * breadcrumb for a path text box. Unloading saves the settings and stops the watching. Keyboard
 * handlers add F2 path editing, Return navigation, Home/End selection, caret placement before the
 * extension during rename, and a Tab hop from the grid to the folder tree.
 */
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Utils;
using DorviVio.Windows.Explorer.ViewModel.Main;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Autofac;
using Autofac.Core;
using System.Windows.Shell;
using Hardcodet.Wpf.TaskbarNotification;
using DorviVio.Windows.Common.Wpf.Utils;
using System.ComponentModel;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Windows
{
    [Log(AttributeTargetMembers = "*")]

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DorviVioWindow
    {
        /// <summary>
        /// Written to only when the taskbar progress setup throws.
        /// </summary>
        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        #region Init Form

        #region [ctor]

        /// <summary>
        /// Yields null when DataContext is unset or not a MainWindowState; it is read on every use,
        /// so a later DataContext change is picked up.
        /// </summary>
        private MainWindowState _viewModel => DataContext as MainWindowState;

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow(ILifetimeScope iocScope) : this(null, null, iocScope)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow(FolderItem folderItem, ILifetimeScope iocScope) : this(folderItem, null, iocScope)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow(string urlToOpen, ILifetimeScope iocScope) : this(null, urlToOpen, iocScope)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow(FolderItem folderItem, string urlToOpen, ILifetimeScope iocScope)
        {
            // Must run first, since the named controls used below are created here.
            InitializeComponent();

            // Bindings not displayed on designer
            tvFolders.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FoldersTree"));
            // Paths resolve against DataContext, so these bindings take effect whenever the view
            // model is assigned, even after construction.
            dgFiles.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FilesListLV"));
            lvFiles.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FilesListIV"));
            brCrumbs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Breadcrumbs.Folders"));
            // TwoWay so a folder picked in the breadcrumb is written back to the view model.
            brCrumbs.SetBinding(RadBreadcrumb.CurrentItemProperty, new Binding("BreadcrumbsCurrentItem") { Mode = BindingMode.TwoWay });
            lbTasksQueue.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("TasksQueue"));
            // NewFolderCommand takes the views and the folder the new one goes in: [grid, list view, folder].
            NewFolder.Click += (s, e) => _viewModel?.NewFolderCommand?.Execute(new List<object> { dgFiles, lvFiles, _viewModel.CurrentFolder });
            // FileRenameCommand takes [grid, list view] and renames in the one shown.
            Rename.CommandParameter = new List<object> { dgFiles, lvFiles };

            // Loaded may fire more than once, so DgFiles_Loaded removes its breadcrumb watchers
            // before adding them again.
            dgFiles.Loaded += DgFiles_Loaded;
            dgFiles.Unloaded += DgFiles_Unloaded;

            dgFiles.KeyUp += DgFiles_KeyUp;
            // PreviewKeyDown tunnels, so the grid sees End before the rename TextBox inside a cell
            // handles it.
            dgFiles.PreviewKeyDown += DgFiles_KeyDown;

            brCrumbs.KeyDown += BrCrumbs_KeyDown;
            brCrumbsText.KeyDown += BrCrumbsText_KeyDown;
            brCrumbsText.LostFocus += BrCrumbsText_LostFocus;

            SetupTaskbarProgress();
        }

        /// <summary>
        /// Binds taskbar progress state, value and description to TaskbarItem on the DataContext;
        /// if this throws, the error is logged and the window runs without taskbar progress.
        /// </summary>
        private void SetupTaskbarProgress()
        {
            try
            {
                TaskbarItemInfo taskbarProgressControl = new TaskbarItemInfo();
                BindingOperations.SetBinding(taskbarProgressControl, TaskbarItemInfo.ProgressStateProperty, new Binding("TaskbarItem.ProgressState"));
                BindingOperations.SetBinding(taskbarProgressControl, TaskbarItemInfo.ProgressValueProperty, new Binding("TaskbarItem.ProgressValue"));
                BindingOperations.SetBinding(taskbarProgressControl, TaskbarItemInfo.DescriptionProperty, new Binding("TaskbarItem.Description"));
                TaskbarItemInfo = taskbarProgressControl;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private async void DgFiles_Loaded(object sender, RoutedEventArgs e)
        {
            // The continuation resumes on the UI thread, so the settings are applied 500 ms after
            // the grid appears.
            await Task.Delay(500);

            DataGridColumnsUtil.LoadDataGridColumnsSettings(dgFiles, UiSettings.Instance.MainUiSettings.Files.Columns);
            // Sorting is restored on the view model rather than on the grid.
            ViewModelColumnsUtils.LoadDataContextColumnsSorting(DataContext, UiSettings.Instance.MainUiSettings.Files.Sorting);

            // Fires on any change of IsTextMode or IsHistoryOpen. These handlers are added on
            // every Loaded and removed on Unloaded.
            RemoveBrCrumbsValueChanged();
            // Kept in fields so RemoveBrCrumbsValueChanged can detach the same handlers later.
            dpdIsTextMode = DependencyPropertyDescriptor.FromProperty(RadBreadcrumb.IsTextModeProperty, typeof(RadBreadcrumb));
            dpdIsHistoryOpen = DependencyPropertyDescriptor.FromProperty(RadBreadcrumb.IsHistoryOpenProperty, typeof(RadBreadcrumb));
            dpdIsTextMode.AddValueChanged(brCrumbs, BrCrumbsText_IsVisibleChanged);
            dpdIsHistoryOpen.AddValueChanged(brCrumbs, BrCrumbsText_IsVisibleChanged);
        }

        private void RemoveBrCrumbsValueChanged()
        {
            // Null-conditional because both fields are null until the first Loaded.
            dpdIsTextMode?.RemoveValueChanged(brCrumbs, BrCrumbsText_IsVisibleChanged);
            dpdIsHistoryOpen?.RemoveValueChanged(brCrumbs, BrCrumbsText_IsVisibleChanged);
        }

        private void DgFiles_Unloaded(object sender, RoutedEventArgs e)
        {
            // Column layout and sorting are captured first, then written to disk by
            // UiSettings.Save.
            UiSettings.Instance.MainUiSettings.Files.Columns = DataGridColumnsUtil.SaveDataGridColumnsSettings(dgFiles);
            UiSettings.Instance.MainUiSettings.Files.Sorting = ViewModelColumnsUtils.SaveDataContextColumnsSorting(DataContext as ISortableViewModel);
            UiSettings.Save();

            RemoveBrCrumbsValueChanged();
        }

        /// <summary>
        /// Set in DgFiles_Loaded; until then, F2 on the breadcrumb changes IsTextMode with no
        /// visible swap.
        /// </summary>
        private DependencyPropertyDescriptor dpdIsTextMode, dpdIsHistoryOpen;
        private void BrCrumbsText_IsVisibleChanged(object sender, EventArgs e)
        {
            // The text box shows only in text mode with history closed. For example, opening
            // history while in text mode returns the breadcrumb.
            if (brCrumbs.IsTextMode && !brCrumbs.IsHistoryOpen)
            {
                brCrumbs.Visibility = Visibility.Hidden;
                brCrumbsText.Visibility = Visibility.Visible;
                // The text box is focused and filled with the current path, then all text is
                // selected so typing replaces it.
                brCrumbsText.Focus();
                brCrumbsText.Text = brCrumbs.Path;
                brCrumbsText.Select(0, brCrumbsText.Text.Length);
            }
            else
            {
                brCrumbsText.Visibility = Visibility.Hidden;
                brCrumbs.Visibility = Visibility.Visible;
            }
        }

        private void BrCrumbsText_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape only hides; Return also navigates.
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                if (e.Key == Key.Return)
                {
                    //navigate...
                    _viewModel.OpenBreadcrumbFromCommandLineAsync(brCrumbsText.Text);
                }
                HideBrCrumbsText();
            }
        }

        private void DgFiles_KeyUp(object sender, KeyEventArgs e)
        {
            // Keys are ignored while editing, so Home and End act on the edit text instead of the
            // row selection.
            if (_viewModel?.IsEditing ?? false)
                return;

            switch (e.Key)
            {
                case Key.End:
                    if (dgFiles.HasItems)
                        dgFiles.SelectedItem = dgFiles.Items[dgFiles.Items.Count - 1];
                    break;
                case Key.Home:
                    if (dgFiles.HasItems)
                        dgFiles.SelectedItem = dgFiles.Items[0];
                    break;
                // Only one of the two KeyUp handlers is attached at a time. The first Tab swaps in
                // TvFolders_KeyUp, and the next Tab KeyUp on the grid focuses the tree and swaps
                // back. Home and End do nothing in between.
                case Key.Tab:
                    if (dgFiles.HasItems)
                    {
                        dgFiles.KeyUp -= DgFiles_KeyUp;
                        dgFiles.KeyUp += TvFolders_KeyUp;
                    }
                    break;
            }
        }

        private void TvFolders_KeyUp(object sender, KeyEventArgs e)
        {
            // Other keys are ignored, leaving this handler attached until a Tab arrives.
            if (e.Key != Key.Tab)
                return;

            tvFolders.Focus();
            dgFiles.KeyUp -= TvFolders_KeyUp;
            dgFiles.KeyUp += DgFiles_KeyUp;
        }

        private void DgFiles_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.End)
            {
                // Rows that are not StorageItem, and cells without a TextBox, fall through to
                // default End handling.
                var item = dgFiles.CurrentItem as StorageItem;
                var cell = e.Source as FrameworkElement;
                var txt = cell?.FindChildByType<TextBox>();
                if (txt != null && item != null && !string.IsNullOrEmpty(item.Extension) && txt.Text.Length >= item.Extension.Length)
                {
                    // Places the caret just before the extension when renaming, e.g. "report.pdf"
                    // with extension ".pdf" puts the caret at 10 - 4 = 6. Text shorter than the
                    // extension is left to the TextBox's own End handling.
                    txt.CaretIndex = txt.Text.Length - item.Extension.Length;
                    // Marked handled so the TextBox does not move the caret to the very end
                    // afterwards.
                    e.Handled = true;
                }
            }
        }

        private void BrCrumbsText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clicking away ends path editing without navigating.
            HideBrCrumbsText();
        }

        private void HideBrCrumbsText()
        {
            // Clearing these flags fires the watcher, which hides the text box and shows the
            // breadcrumb again.
            brCrumbs.IsTextMode = false;
            brCrumbs.IsHistoryOpen = false;
            brCrumbs.IsTextModeEnabled = false;
            brCrumbs.IsTextModeEnabled = true;
            // Focus returns to the breadcrumb, so F2 can start path editing again.
            brCrumbs.Focus();
        }

        private void BrCrumbs_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // Setting text mode triggers BrCrumbsText_IsVisibleChanged, which shows the text
                // box filled with the current path.
                brCrumbs.IsTextMode = true;
            }
        }

        #endregion

        #endregion
    }
}
