// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView): maps Telerik's XAML namespace to the CLR namespaces of this assembly.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
