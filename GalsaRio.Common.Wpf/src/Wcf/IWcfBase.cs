/*
 * WCF service contract whose single operation is one-way, so callers get no reply.
 */
using System.ServiceModel;

namespace GalsaRio.Common.Wpf.Wcf
{
	[ServiceContract]
	public interface IWcfBase
	{
		[OperationContract(IsOneWay = true)]
		void ValidateConnection();
	}
}
