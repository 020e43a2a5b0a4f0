/*
 * Declares private state for the MainWindowState partial class, which implements
 * IWaitableFilesViewModel: a CommonService reference, a nullable selection flag and twenty-three
 * boolean flags, Toggle01 through Toggle23, each starting false.
 */
using DorviVio.Windows.Common.Services;
using DorviVio.Windows.Explorer.Interfaces;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState : IWaitableFilesViewModel
    {
        #region Private Fields

        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        private CommonService _commonService;

        /// <summary>
        /// As a nullable bool it can hold true, false or null, a third state beyond selected and
        /// unselected; it starts at false.
        /// </summary>
        private bool? isAllFilesAndFoldersSelected = false;

        /// <summary>
        /// The explicit false initializers on these flags match the default value of a bool field.
        /// </summary>
        private bool Toggle01 = false;

        private bool Toggle02 = false;

        private bool Toggle03 = false;

        private bool Toggle04 = false;

        private bool Toggle05 = false;

        private bool Toggle06 = false;

        private bool Toggle07 = false;

        private bool Toggle08 = false;

        private bool Toggle09 = false;

        private bool Toggle10 = false;

        private bool Toggle11 = false;

        private bool Toggle12 = false;

        private bool Toggle13 = false;

        private bool Toggle14 = false;

        private bool Toggle15 = false;

        private bool Toggle16 = false;

        private bool Toggle17 = false;

        private bool Toggle18 = false;

        private bool Toggle19 = false;

        private bool Toggle20 = false;

        private bool Toggle21 = false;

        private bool Toggle22 = false;

        private bool Toggle23 = false;

        #endregion Private Fields
    }
}
