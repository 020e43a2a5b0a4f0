/*
 * Gives the window state a set of private, numbered command properties whose getters and setters
 * only read and write fields of the same class, so assigning through a property and assigning its
 * field are interchangeable. Most properties pair with the commandSlot field of the same number, a
 * few pair with differently named fields, and two are typed EditShareCommand rather than ICommand.
 */
using System.Windows.Input;
using DorviVio.Windows.Explorer.Commands.SharedFiles;

namespace DorviVio.Windows.Explorer.ViewModel.Main
{
    public partial class MainWindowState
    {
        /// <summary>
        /// The accessors hold no checks or notifications, so a null assignment is stored as is and
        /// this code raises no change event.
        /// </summary>
        private ICommand Command01 { get => commandSlot01; set => commandSlot01 = value; }
        private ICommand Command02 { get => commandSlot02; set => commandSlot02 = value; }
        private ICommand Command03 { get => commandSlot03; set => commandSlot03 = value; }
        private ICommand Command04 { get => commandSlot04; set => commandSlot04 = value; }
        private ICommand Command05 { get => commandSlot05; set => commandSlot05 = value; }
        private ICommand Command06 { get => commandSlot06; set => commandSlot06 = value; }
        /// <summary>
        /// Command07 and Command08 break the commandSlot pattern and forward to checkOutCommand and
        /// checkInCommand, so renaming those fields means editing these lines too.
        /// </summary>
        private ICommand Command07 { get => checkOutCommand; set => checkOutCommand = value; }
        private ICommand Command08 { get => checkInCommand; set => checkInCommand = value; }
        private ICommand Command09 { get => commandSlot09; set => commandSlot09 = value; }
        private ICommand Command10 { get => commandSlot10; set => commandSlot10 = value; }
        private ICommand Command11 { get => commandSlot11; set => commandSlot11 = value; }
        private ICommand Command12 { get => commandSlot12; set => commandSlot12 = value; }
        private ICommand Command13 { get => commandSlot13; set => commandSlot13 = value; }
        private ICommand Command14 { get => commandSlot14; set => commandSlot14 = value; }
        private ICommand Command15 { get => commandSlot15; set => commandSlot15 = value; }
        private ICommand Command16 { get => commandSlot16; set => commandSlot16 = value; }
        private ICommand Command17 { get => commandSlot17; set => commandSlot17 = value; }
        private ICommand Command18 { get => commandSlot18; set => commandSlot18 = value; }
        private ICommand Command19 { get => commandSlot19; set => commandSlot19 = value; }
        private ICommand Command20 { get => commandSlot20; set => commandSlot20 = value; }
        /// <summary>
        /// Command21 forwards to clearHistoryCommand2, and Command28 forwards to archiveCommand;
        /// this file uses no commandSlot21 or commandSlot28.
        /// </summary>
        private ICommand Command21 { get => clearHistoryCommand2; set => clearHistoryCommand2 = value; }
        private ICommand Command22 { get => commandSlot22; set => commandSlot22 = value; }
        private ICommand Command23 { get => commandSlot23; set => commandSlot23 = value; }
        private ICommand Command24 { get => commandSlot24; set => commandSlot24 = value; }
        private ICommand Command25 { get => commandSlot25; set => commandSlot25 = value; }
        private ICommand Command26 { get => commandSlot26; set => commandSlot26 = value; }
        private ICommand Command27 { get => commandSlot27; set => commandSlot27 = value; }
        private ICommand Command28 { get => archiveCommand; set => archiveCommand = value; }
        private ICommand Command29 { get => commandSlot29; set => commandSlot29 = value; }
        /// <summary>
        /// These two keep the EditShareCommand type, so only an EditShareCommand or null can be
        /// assigned, unlike the ICommand properties.
        /// </summary>
        private EditShareCommand ShareEditCommandOne { get => editShareCommand; set => editShareCommand = value; }
        private EditShareCommand ShareEditCommandTwo { get => editShareLinkCommand; set => editShareLinkCommand = value; }
        /// <summary>
        /// Declaration order has no effect, so Command30 following the share properties is still
        /// plain forwarding to commandSlot30.
        /// </summary>
        private ICommand Command30 { get => commandSlot30; set => commandSlot30 = value; }
    }
}
