/*
 * Generic variant whose Result of class type T hides the base object Result.
 */
namespace DorviVio.Windows.Common.SoapResults
{
    public class SoapResult<T>: SoapResult
        where T : class
    {
        public T Result { get; set; }
    }
}
