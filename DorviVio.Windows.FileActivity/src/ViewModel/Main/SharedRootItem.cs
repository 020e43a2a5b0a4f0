/*
 * A Shared root item: it passes RootItemType.Shared to RootItem and holds two flags for showing
 * shared-in and shared-out content.
 */
using PostSharp.Patterns.Model;
using PropertyChanged;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    [NotifyPropertyChanged]
    [AddINotifyPropertyChangedInterface]
    public class SharedRootItem : RootItem
    {
        #region Fields
        private bool _showSharedIn;
        private bool _showSharedOut;

        #endregion

        #region Constructors
        public SharedRootItem(string title) : base(title, RootItemType.Shared)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Plain pass-through to its backing field, with no checks or side effects in the shown
        /// setter.
        /// </summary>
        public bool ShowSharedIn
        {
            get => _showSharedIn;
            set => _showSharedIn = value;
        }
        public bool ShowSharedOut
        {
            get => _showSharedOut;
            set => _showSharedOut = value;
        }
        #endregion
    }
}
