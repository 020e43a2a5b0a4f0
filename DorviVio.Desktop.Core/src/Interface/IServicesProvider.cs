/*
 * Resolves a service object by its type argument T.
 */
namespace DorviVio.Desktop.Core.Interface
{
    public interface IServicesProvider
    {
        T GetService<T>();
    }
}
