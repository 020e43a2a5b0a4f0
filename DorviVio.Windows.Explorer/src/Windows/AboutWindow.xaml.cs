/*
 * Fills the About window's labels once the XAML is loaded, with the entry assembly's version and
 * the current year.
 */
#region

using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

#endregion

namespace DorviVio.Windows.Explorer.Windows;

/// <summary>
/// Interaction logic for the About window.
/// </summary>
public partial class AboutWindow : Window
{
    #region CTR

    public AboutWindow()
    {
        InitializeComponent();

        lblVersionValue.Content = Assembly.GetEntryAssembly().
            GetName().Version.ToString(
                Keyboard.IsKeyDown(Key.LeftShift) && Keyboard.IsKeyDown(Key.LeftCtrl) ? 4 : 3);

        lblCopyrightYear.Content = DateTime.Now.Year.ToString();
    }

    #endregion
}
