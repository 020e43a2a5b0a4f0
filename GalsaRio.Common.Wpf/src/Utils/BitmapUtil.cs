using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GalsaRio.Common.Wpf.Utils
{
    public static class BitmapUtil
    {
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Copies a GDI bitmap (e.g. a system icon) into a WPF image source; the GDI handle made for
        /// the copy is released again.
        /// </summary>
        public static ImageSource ImageSourceFromBitmap(Bitmap bmp)
        {
            var handle = bmp.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(handle);
            }
        }

        /// <summary>
        /// Writes an image of the app's resources as a PNG file into the profile's images folder
        /// (Constants.ProfileImagesPath), under the file name of its source, so that system
        /// notifications can show it by path. Nothing is written for null or an image without a
        /// source.
        /// </summary>
        public static void SaveToProfile(BitmapImage image)
        {
            var fileName = image?.UriSource == null ? null : System.IO.Path.GetFileName(image.UriSource.OriginalString);
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            System.IO.Directory.CreateDirectory(Constants.ProfileImagesPath);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = System.IO.File.Create(System.IO.Path.Combine(Constants.ProfileImagesPath, System.IO.Path.ChangeExtension(fileName, ".png"))))
            {
                encoder.Save(stream);
            }
        }
    }
}
