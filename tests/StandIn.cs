/*
 * Starts one local server per process on first use and hands out remote databases pointed at it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ManicTime.Client.ServerCommunication.V3;
using ManicTime.Client.Synchronization;
using Microsoft.AspNetCore.Builder;
using Oblatix.ManicTime.Shared.DeviceInformation;

namespace Tests
{
	/// <summary>
	/// The stand-in server, started once in this process on a free port of 127.0.0.1.
	/// </summary>
	public static class StandIn
	{
		public const string EnvironmentId = "server-env";
		/// <summary>
		/// Lazy runs StartAsync only once, and every caller awaits the same task. Port 0 lets the
		/// system choose a free port.
		/// </summary>
		private static readonly Lazy<Task<WebApplication>> Server = new Lazy<Task<WebApplication>>(() => StandInServer.StartAsync(0, EnvironmentId));

		public static async Task<string> UrlAsync()
		{
			return (await Server.Value).Urls.First();
		}

		public static async Task<WebRemoteTimelineSynchronizationDatabase> CreateRemoteAsync()
		{
			// The client sends this device's environment headers, so the server records the
			// device's environment id, not EnvironmentId.
			return new WebRemoteTimelineSynchronizationDatabase(new ServerHttpClientFactoryV3(), await UrlAsync(), null,
				new ServerHttpHeaders(new DeviceInfoReader()).Enumerate().ToArray());
		}
	}
}
