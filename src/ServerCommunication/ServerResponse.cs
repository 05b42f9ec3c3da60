/*
 * Ties a server answer to the request that produced it.
 */
namespace ManicTime.Client.ServerCommunication
{
	public class ServerResponse
	{
		public ServerResponse(ServerRequest request)
		{
			Request = request;
		}

		public ServerRequest Request { get; }
	}
}
