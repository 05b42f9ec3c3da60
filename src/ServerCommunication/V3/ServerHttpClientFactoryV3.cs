/*
 * Wraps a given HttpClient in a new ServerHttpClientV3; the caller keeps owning the client.
 */
using System.Net.Http;

namespace ManicTime.Client.ServerCommunication.V3
{
	public class ServerHttpClientFactoryV3
	{
		public IServerHttpClientV3 Create(HttpClient httpClient)
		{
			return new ServerHttpClientV3(httpClient);
		}
	}
}
