// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): its buttons as the plain WPF ones.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }
}
