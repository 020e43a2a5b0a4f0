/*
 * WCF service contract: ValidateConnection is one-way, while callers wait for SetCallback and
 * ClearCallback replies.
 */
using System.ServiceModel;

namespace GalsaRio.Common.Wpf.Wcf
{
	[ServiceContract]
	public interface IWcfHostBase
	{
		[OperationContract(IsOneWay = true)]
		void ValidateConnection();
		[OperationContract]
		void SetCallback();
		[OperationContract]
		void ClearCallback();
	}
}
