// Stand-in for System.Windows.Controls.DataTemplateSelector and System.Windows.DataTemplate of
// WPF's PresentationFramework (test runs under Mono only): the selector's overridable method, so
// that the app's selectors can be loaded; no template is chosen here.
namespace System.Windows
{
    public class DataTemplate
    {
    }
}

namespace System.Windows.Controls
{
    public class DataTemplateSelector
    {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container) => null;
    }
}
