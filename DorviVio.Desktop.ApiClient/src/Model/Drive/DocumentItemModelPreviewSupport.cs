namespace DorviVio.Desktop.ApiClient.Model.Drive
{
    /// <summary>
    /// Without explicit values these are numbered 0, 1, 2 in order, so NotSupported is the default
    /// and reordering changes the numbers.
    /// </summary>
    public enum DocumentItemModelPreviewSupport
    {
        /// <summary>
        /// File not supported
        /// </summary>
        NotSupported,
        /// <summary>
        /// File is greater than the allowed size limit
        /// </summary>
        SizeLimitReached,
        /// <summary>
        /// File supported
        /// </summary>
        Supported,
    }
}
