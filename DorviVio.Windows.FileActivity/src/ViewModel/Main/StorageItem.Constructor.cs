/*
 * Builds a storage item from a title, starting its icons, preview, file type, size text and
 * modified time at empty or minimum values.
 */
using System;
using System.Threading.Tasks;
using DorviVio.Windows.FileActivity.Messages;
using GalsaRio.Common.Messages;
using GalaSoft.MvvmLight.Messaging;

namespace DorviVio.Windows.FileActivity.ViewModel.Main
{
    public partial class StorageItem
    {
        private string _errorMessage;

        private StoragePreviewImage PreviewImage2;
        private long SizeBytes;

        private long _size;
        private string _hrSize;

        public StorageItem(string title)
        {
            _hrSize = "";

            Icon = new IconInfo();
            Modified = DateTime.MinValue;
            OverlayIcon = new IconInfo();
            // The preview receives this item while FileType and Title are still unassigned.
            PreviewImage = new StoragePreviewImage(this);

            FileType = "";
            Title = title;
        }
    }
}
