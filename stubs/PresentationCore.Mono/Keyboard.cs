// Stand-in for System.Windows.Input.Keyboard of WPF's PresentationCore (test runs under Mono only):
// the key state a view model reads when it is made; no key is held down here.
namespace System.Windows.Input
{
    public static class Keyboard
    {
        public static bool IsKeyDown(Key key) => false;
    }
}
