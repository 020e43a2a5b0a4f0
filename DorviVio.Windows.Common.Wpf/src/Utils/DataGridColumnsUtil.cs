using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Common.Config.ColumnSettings;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Common.Wpf.Utils
{
    public static class DataGridColumnsUtil
    {
        #region Public Methods

        /// <summary>
        /// Applies saved column order and widths by matching each setting's Name to a column
        /// header; a null list does nothing.
        /// </summary>
        public static void LoadDataGridColumnsSettings(this DataGrid dataGrid, List<ColumnData> filesUiSettings)
        {
            if (filesUiSettings != null)
            {
                // Counts the non-collapsed columns minus one, so a grid with five visible columns
                // yields 4.
                var visibleColumnsCount = dataGrid.Columns.Where(c => c.Visibility != Visibility.Collapsed).Count() - 1;
                filesUiSettings = filesUiSettings.OrderBy(f => f.DisplayIndex).ToList();
                // Saved indices beyond the visible range are renumbered as 1, 2, ... in saved
                // order, and the overflow is clamped to the last visible index. For example, with
                // a count of 4, six settings become 1, 2, 3, 4, 4, 4.
                if (filesUiSettings != null && (filesUiSettings.Count > 0 ? filesUiSettings.Max(s => s.DisplayIndex) : 0) > visibleColumnsCount)
                {
                    ColumnData columnSetting = null;
                    for (int i = 0; i < filesUiSettings.Count; i++)
                    {
                        columnSetting = filesUiSettings[i];
                        if (i < visibleColumnsCount)
                        {
                            columnSetting.DisplayIndex = i + 1;
                        }
                        else
                        {
                            columnSetting.DisplayIndex = visibleColumnsCount;
                        }
                    }
                }
                foreach (ColumnData columnSetting in filesUiSettings)
                {
                    // Settings whose index falls outside the column range are skipped, which
                    // avoids the exception WPF throws for a bad DisplayIndex.
                    if (columnSetting.DisplayIndex >= 0 && columnSetting.DisplayIndex < dataGrid.Columns.Count)
                    {
                        // Only columns the user can reorder or resize take saved values; fixed
                        // columns keep their layout.
                        DataGridColumn column = dataGrid.Columns.Where(c => (c.CanUserReorder || c.CanUserResize) && columnSetting.Name.Equals(c.Header?.ToString() ?? "")).FirstOrDefault();
                        if (column != null)
                        {
                            column.DisplayIndex = columnSetting.DisplayIndex;
                            column.Width = columnSetting.ColumnWidth;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records name, rounded width and position only for columns that are both reorderable and
        /// resizable; the cast requires string headers.
        /// </summary>
        public static List<ColumnData> SaveDataGridColumnsSettings(this DataGrid dataGrid)
        {
            List<Config.ColumnSettings.ColumnData> uiSettings = new List<Config.ColumnSettings.ColumnData>();
            foreach (var column in dataGrid.Columns)
            {
                var uiSetting = new Config.ColumnSettings.ColumnData();
                if (column.CanUserResize || column.CanUserReorder)
                {
                    if (column.CanUserReorder && column.CanUserResize)
                    {
                        uiSetting.Name = (string)column.Header;
                        uiSetting.ColumnWidth = (int)column.ActualWidth;
                        uiSetting.DisplayIndex = column.DisplayIndex;
                        uiSettings.Add(uiSetting);
                    }
                }
            }
            return uiSettings;
        }

        #endregion Public Methods
    }
}
