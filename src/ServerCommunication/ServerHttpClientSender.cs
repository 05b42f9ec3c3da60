using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ManicTime.Client.ServerCommunication
{
	/// <summary>
	/// Gives send an HttpClient for the server, with the credentials and default headers, and
	/// disposes it afterwards.
	/// </summary>
	public static class ServerHttpClientSender
	{
		public static async Task<T> SendRequestAsync<T>(Func<HttpClient, Task<T>> send, string serverUrl, ICredentials credentials, IEnumerable<KeyValuePair<string, string>> headers)
		{
			using (var httpClient = new HttpClient(new HttpClientHandler { Credentials = credentials }) { BaseAddress = new Uri(serverUrl) })
			{
				foreach (var header in headers)
					httpClient.DefaultRequestHeaders.Add(header.Key, header.Value);
				return await send(httpClient).ConfigureAwait(false);
			}
		}
	}
}
