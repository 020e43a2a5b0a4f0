namespace DorviVio.Windows.Common.Enums
{
    /// <summary>
    /// Which fields of a folder's custom settings (desktop.ini) are read or written (FCSM_* flags).
    /// </summary>
    public enum FolderSettingsMask : uint
    {
        Icon = 0x00000010,
    }
}
