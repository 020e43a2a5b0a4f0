/*
 * Mutable crypto settings with default Key and Salt strings, a Count of 100 and a KeySize of 2048.
 */
namespace DorviVio.Desktop.Core.Model
{
    public class CryptoSettings
    {
        public string Key { get; set; } = "password";
        public string Salt { get; set; } = "salt";
        public int Count { get; set; } = 100;
        public int KeySize { get; set; } = 2048;
    }
}
