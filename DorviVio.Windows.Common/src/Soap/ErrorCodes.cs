namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Error codes the storage login raises itself; they follow the codes the share handler
    /// raises for the same failures (-1000 blocked login, -1006 login failed) and the service's
    /// -634 for a drive the user lost access to.
    /// </summary>
    public enum ErrorCodes
    {
        StorageLoginIsBlocked = -1000,
        GenericLogin = -1006,
        ShareSoapHandlerNotSet = -1009,
        StorageLoginNoPermissions = -634,
    }
}
