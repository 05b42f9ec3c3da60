/*
 * Adds the deserialized response body, Value, to the environment id and request record kept by the
 * base class.
 */
namespace ManicTime.Client.ServerCommunication
{
	public class ServerHttpResponse<T> : ServerHttpResponse
	{
		public ServerHttpResponse(T value, string serverEnvironmentId, ServerResponse serverResponse) : base(serverEnvironmentId, serverResponse)
		{
			Value = value;
		}

		public T Value { get; }
	}
}
