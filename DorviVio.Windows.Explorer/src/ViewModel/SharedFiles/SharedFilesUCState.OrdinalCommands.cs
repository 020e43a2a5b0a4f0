/*
 * Gives the SharedFilesUCState partial class thirteen private ICommand properties and a private
 * MainWindowState property. Each one is a plain get/set pass-through to a field of the class, with
 * no change notification or validation, so reading returns whatever was last stored.
 */
using DorviVio.Windows.Explorer.ViewModel.Main;
using GalaSoft.MvvmLight;
using System.Windows.Input;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles
{
    public partial class SharedFilesUCState
    {


        private ICommand FirstCommand
        {
            get { return firstCommand; }
            set { firstCommand = value; }
        }

        private ICommand SecondCommand
        {
            get { return secondCommand; }
            set { secondCommand = value; }
        }

        /// <summary>
        /// ThirdCommand reads and writes acceptCommand, so code using either name sees the same
        /// command.
        /// </summary>
        private ICommand ThirdCommand
        {
            get { return acceptCommand; }
            set { acceptCommand = value; }
        }

        private ICommand FourthCommand
        {
            get { return fourthCommand; }
            set { fourthCommand = value; }
        }

        private ICommand FifthCommand
        {
            get { return fifthCommand; }
            set { fifthCommand = value; }
        }

        /// <summary>
        /// SixthCommand is backed by saveCommand, not by a field named after its ordinal.
        /// </summary>
        private ICommand SixthCommand
        {
            get { return saveCommand; }
            set { saveCommand = value; }
        }

        private ICommand SeventhCommand
        {
            get { return cancelCommand; }
            set { cancelCommand = value; }
        }

        /// <summary>
        /// EighthCommand shares clearSelectionCommand.
        /// </summary>
        private ICommand EighthCommand
        {
            get { return clearSelectionCommand; }
            set { clearSelectionCommand = value; }
        }

        private ICommand NinthCommand
        {
            get { return ninthCommand; }
            set { ninthCommand = value; }
        }

        /// <summary>
        /// TenthCommand, EleventhCommand and TwelfthCommand map to expandCommand, collapseCommand
        /// and sortCommand in that order.
        /// </summary>
        private ICommand TenthCommand
        {
            get { return expandCommand; }
            set { expandCommand = value; }
        }

        private ICommand EleventhCommand
        {
            get { return collapseCommand; }
            set { collapseCommand = value; }
        }

        private ICommand TwelfthCommand
        {
            get { return sortCommand; }
            set { sortCommand = value; }
        }

        private ICommand ThirteenthCommand
        {
            get { return thirteenthCommand; }
            set { thirteenthCommand = value; }
        }

        /// <summary>
        /// parentViewModel and mainWindowState are two names for one value, so assigning either
        /// replaces it for both.
        /// </summary>
        private MainWindowState parentViewModel
        {
            get { return mainWindowState; }
            set { mainWindowState = value; }
        }
    }
}
