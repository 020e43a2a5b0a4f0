namespace DorviVio.Windows.Common.Enums
{
    /// <summary>
    /// How folder custom settings are written (FCS_* flags): Create writes them when the folder
    /// has none, ForceWrite overwrites existing ones.
    /// </summary>
    public enum FolderCustomSettingsMask : uint
    {
        ForceWrite = 0x00000002,
        Create = 0x00000003,
    }
}
