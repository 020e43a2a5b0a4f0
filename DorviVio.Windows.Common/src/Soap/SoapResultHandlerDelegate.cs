using DorviVio.Windows.Common.SoapResults;

namespace DorviVio.Windows.Common.Soap
{
    /// <summary>
    /// Turns a raw service reply into a <see cref="SoapResult"/>; a <see cref="SoapResultHandler"/>
    /// passes its HandleResult.
    /// </summary>
    public delegate SoapResult SoapResultHandlerDelegate(object resultValue);
}
