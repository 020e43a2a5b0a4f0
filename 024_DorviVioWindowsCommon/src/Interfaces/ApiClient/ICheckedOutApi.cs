namespace DorviVio.Windows.Common.Interfaces.ApiClient
{
    /// <summary>
    /// Defines the <see cref="ICheckedOutApi"/>: the files the user has checked out.
    /// </summary>
    public interface ICheckedOutApi
    {
    }
}
