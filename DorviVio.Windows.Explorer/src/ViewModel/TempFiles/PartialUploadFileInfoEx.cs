/*
 * Copies a partial-upload record's id, name, size, device and path into a subclass that also
 * exposes the size as formatted text.
 */
using DorviVio.Windows.Common.EsStorage;
using GalsaRio.Common.Utils;

namespace DorviVio.Windows.Explorer.ViewModel.TempFiles
{
    public class PartialUploadFileInfoEx : PartialUploadFileInfo
    {
        public PartialUploadFileInfoEx(PartialUploadFileInfo p)
        {
            this.Id = p.Id;
            this.Name = p.Name;
            this.Size = p.Size;
            this.Device = p.Device;
            this.Path = p.Path;
        }

        /// <summary>
        /// Recomputed from Size on every read, so it tracks later changes to Size.
        /// </summary>
        public virtual string HrSize
        {
            get
            {
                return FSUtil.FormatSize(this.Size);
            }
        }
    }

}
