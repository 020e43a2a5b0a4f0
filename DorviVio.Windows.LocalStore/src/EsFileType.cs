namespace DorviVio.Windows.LocalStore
{
    /// <summary>
    /// What an ESFiles row stands for, in its Type column.
    /// </summary>
    public enum EsFileType
    {
        Folder = ESFiles.FOLDER_TYPE,
        File = ESFiles.FILE_TYPE,
    }
}
