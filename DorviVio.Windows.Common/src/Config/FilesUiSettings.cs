/*
 * Holds one view's saved column layout and sort order. The constructor sets nothing, so both
 * properties start null.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace DorviVio.Windows.Common.Config
{
    public class FilesUiSettings
    {
        public List<ColumnSettings.ColumnData> Columns { get; set; }
        public ColumnSettings.ColumnSortingData Sorting { get; set; }

        public FilesUiSettings()
        {
        }
    }
}
