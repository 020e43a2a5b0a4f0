using System;
using System.ServiceModel;

namespace GalsaRio.Common.Wpf.Wcf
{
	/// <summary>
	/// Hosts a WCF service on this machine's named pipe net.pipe://localhost/{endpointName}.
	/// </summary>
	public class WcfNetPipeHost
	{
		private const string BASE_ADDRESS = "net.pipe://localhost";

		private readonly Type serviceType;
		private readonly Type contractType;
		private readonly string endpointName;
		private ServiceHost host;

		public WcfNetPipeHost(Type serviceType, Type contractType, string endpointName)
		{
			this.serviceType = serviceType;
			this.contractType = contractType;
			this.endpointName = endpointName;
		}

		public void InitHostEndpoint()
		{
			host = new ServiceHost(serviceType, new Uri(BASE_ADDRESS));
			host.AddServiceEndpoint(contractType, new NetNamedPipeBinding(), endpointName);
			host.Open();
		}

		public void CloseHostEndpoint()
		{
			host?.Close();
			host = null;
		}
	}
}
