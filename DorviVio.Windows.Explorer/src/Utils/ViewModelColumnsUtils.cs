/*
 * Extension methods that copy a sortable view model's sort mode and direction to and from a
 * ColumnSortingData. Loading does nothing unless the target is an ISortableViewModel and data is
 * given. Saving returns null when there is no view model or no sort direction.
 */
using DorviVio.Windows.Common.Config.ColumnSettings;
using DorviVio.Windows.Explorer.Interfaces;
using System;
using System.ComponentModel;

namespace DorviVio.Windows.Explorer.Utils
{
	public static class ViewModelColumnsUtils
	{
		public static void LoadDataContextColumnsSorting(this object dataContext, ColumnSortingData? filesSortData)
		{
			// Verify if dataContext implements ISortableViewModel
			if(dataContext is not ISortableViewModel viewModel) return;
			if(filesSortData == null) return;

			viewModel.SortMode.SortMode = filesSortData.Type;
			viewModel.SortMode.SortDirection = filesSortData.IsDescending ? ListSortDirection.Descending : ListSortDirection.Ascending;
		}

		public static ColumnSortingData? SaveDataContextColumnsSorting(this ISortableViewModel? dataContext)
		{
			if(dataContext == null) return null;
			if(dataContext.SortMode.SortDirection == null) return null;
			return new()
			{
				Type = dataContext.SortMode.SortMode,
				IsDescending = Convert.ToBoolean(dataContext.SortMode.SortDirection),
			};
		}

	}
}
