// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served): Behavior<T> with the members the code
// overrides and reads. Nothing attaches a behavior here, so AssociatedObject stays null.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }
}
