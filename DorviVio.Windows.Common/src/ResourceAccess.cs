namespace DorviVio.Windows.Common
{
    /// <summary>
    /// Names shared by the data contracts of this assembly.
    /// </summary>
    public static class ResourceAccess
    {
        /// <summary>
        /// XML namespace of the enums marked [DataContract].
        /// </summary>
        public const string SCHEMA_NAMESPACE = "http://schemas.datacontract.org/2004/07/DorviVio.Windows.Common";
    }
}
