/*
 * Wraps OAuth provider info for display. Title is built on each read from "Continue with " plus
 * the provider name. The constructor decodes the provider's base64 logo into a bitmap.
 */
using DorviVio.Windows.Common.EsShare2;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace DorviVio.Windows.Common.Data
{
    public class OAuthProviderInfoEx
    {
        private static string text = "Continue with ";
        public ESOAuthProviderInfo ProviderInfo { get; set; }

        public string Title { get => text + ProviderInfo?.Name; }
        public string LoginUrl { get; set; }
        public string SuccessUrl { get; set; }
        public BitmapImage Bitmap { get; private set; } = new BitmapImage();

        public OAuthProviderInfoEx(ESOAuthProviderInfo providerInfo)
        {
            ProviderInfo = providerInfo;
            Bitmap.BeginInit();
            // Convert.FromBase64String throws on a null or malformed string, so a null
            // providerInfo or logo makes construction fail.
            Bitmap.StreamSource = new MemoryStream(Convert.FromBase64String(ProviderInfo?.Logo));
            Bitmap.EndInit();
            // Freezing makes the bitmap read-only, so WPF lets other threads read it.
            Bitmap.Freeze();
        }
    }
}
