// Stand-in for System.Windows.Media.Color and Colors of WPF's PresentationCore (test runs under
// Mono only): an ARGB colour and the named colours the code picks.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
    }
}
