// Stand-in for System.Windows.Media.Animation.Animatable of WPF's PresentationCore (test runs under
// Mono only): the Freezable base of behaviors (Microsoft.Xaml.Behaviors' Behavior), so that classes
// deriving from a behavior can be loaded; nothing animates here.
namespace System.Windows.Media.Animation
{
    public abstract class Animatable : Freezable
    {
    }
}
