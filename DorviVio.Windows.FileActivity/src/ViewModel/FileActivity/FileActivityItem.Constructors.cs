/*
 * Builds a file activity item from an optional storage item, gives it new default parameters, then
 * refreshes its action icon.
 */
using System.ComponentModel;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Model;
using FileActivityItemParameters = DorviVio.Windows.FileActivity.ViewModel.FileActivity.Parameters.FileActivityItemParameters;

namespace DorviVio.Windows.FileActivity.ViewModel.FileActivity
{
	public partial class FileActivityItem : INotifyPropertyChanged, INotifyChildPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// An item not tied to one storage item (StorageItem stays null).
		/// </summary>
		public FileActivityItem() : this(null)
		{
		}

		/// <summary>
		/// The parameterless constructor chains here, passing null.
		/// </summary>
		public FileActivityItem(StorageItem storageItem)
		{
			StorageItem = storageItem;
			Parameters = new FileActivityItemParameters();
			// Called last, so any property it reads is already assigned.
			UpdateActionIcon();
		}

		#endregion
	}
}
