/*
 * Reports network availability and asynchronously applies a TlsProtocolMode for a URL, returning a
 * TlsProtocolMode.
 */
using DorviVio.Desktop.Core.Model;
using System.Threading.Tasks;

namespace DorviVio.Desktop.Core.Interface
{
    public interface INetworkStatusProvider
    {
        bool IsAvailable { get; }
        Task<TlsProtocolMode> SetTlsProtocolConnection(TlsProtocolMode tlsProtocol, string url);
    }
}
