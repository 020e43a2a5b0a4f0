// Stand-in for Aviad.WPF.Controls (not served): its AutoCompleteTextBox as a plain WPF TextBox.
using System.Windows.Controls;

namespace Aviad.WPF.Controls
{
    public class AutoCompleteTextBox : TextBox
    {
    }
}
