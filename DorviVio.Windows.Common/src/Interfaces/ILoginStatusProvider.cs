using DorviVio.Windows.Common.Model;
using DorviVio.Windows.Common.Soap;

namespace DorviVio.Windows.Common.Interfaces
{
    /// <summary>
    /// Defines the <see cref="ILoginStatusProvider"/>: the current login status and the features
    /// the server reported.
    /// </summary>
    public interface ILoginStatusProvider
    {
        LoginFeaturesModel LoginFeatures { get; }

        ShareLoginStatus LoginStatus { get; }
    }
}
