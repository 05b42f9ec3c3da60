/*
 * Records only the URI of a request sent to the server.
 */
using System;

namespace ManicTime.Client.ServerCommunication
{
	public class ServerRequest
	{
		public ServerRequest(Uri uri)
		{
			Uri = uri;
		}

		public Uri Uri { get; }
	}
}
