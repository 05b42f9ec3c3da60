/*
 * What every server answer carries besides its body: the server's environment id, read from the
 * Server-Environment-Id header, and the request it answered.
 */
namespace ManicTime.Client.ServerCommunication
{
	public class ServerHttpResponse
	{
		public ServerHttpResponse(string serverEnvironmentId, ServerResponse serverResponse)
		{
			ServerEnvironmentId = serverEnvironmentId;
			ServerResponse = serverResponse;
		}

		public string ServerEnvironmentId { get; }
		public ServerResponse ServerResponse { get; }
	}
}
