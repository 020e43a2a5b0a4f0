/*
 * Contract for a client that reports the server's Version asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace DorviVio.Desktop.ApiClient.Interface {
	public interface IApiClient {
		Task<Version> GetVersion();
	}
}
