/*
 * Holds a private reference to the main window state and one ICommand field for each command of
 * this partial class. None of these declarations assigns a value, so every field starts out null.
 */
using System.Windows;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorviVio.Windows.Explorer.ViewModel.Main;

namespace DorviVio.Windows.Explorer.ViewModel.SharedFiles;

public partial class SharedFilesUCState
{
    /// <summary>
    /// This is a private auto-property typed to MainWindowState, not a plain field, and nothing
    /// outside the class can reach it.
    /// </summary>
    private MainWindowState parentViewModel { get; set; }

    private ICommand backCommand;

    private ICommand deleteCommand;

    private ICommand shareCommand;

    private ICommand copyLinkCommand;

    private ICommand downloadCommand;

    private ICommand copyCommand;

    private ICommand pasteCommand;

    private ICommand firstCommand;

    private ICommand secondCommand;

    private ICommand acceptCommand;

    private ICommand fourthCommand;

    private ICommand fifthCommand;

    private ICommand saveCommand;

    private ICommand cancelCommand;

    private ICommand clearSelectionCommand;

    private ICommand ninthCommand;

    private ICommand expandCommand;

    private ICommand collapseCommand;

    private ICommand sortCommand;

    private ICommand thirteenthCommand;
}
