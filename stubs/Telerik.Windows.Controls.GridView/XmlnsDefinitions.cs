// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView): maps Telerik's XAML namespace to this assembly's Telerik.Windows.Controls namespace (RadGridView, GridViewColumn).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
