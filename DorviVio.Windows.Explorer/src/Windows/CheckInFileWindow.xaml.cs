/*
 * Code-behind for the check-in dialog: it only builds the controls defined in XAML and does not
 * set a data context of its own.
 */
using System.Windows;
using System.Windows.Controls;
using DorviVio.Windows.Explorer.Interfaces;
using DorviVio.Windows.Explorer.Messages;
using DorviVio.Windows.Explorer.ViewModel.CheckInFile;
using DorviVio.Windows.FileActivity.ViewModel.Main;
using PostSharp.Patterns.Diagnostics;

namespace DorviVio.Windows.Explorer.Windows;

/// <summary>
/// Interaction logic for CheckInFileWindow.xaml
/// </summary>
public partial class CheckInFileWindow : DorviVioWindow
{
    public CheckInFileWindow()
    {
        InitializeComponent();
    }
}
