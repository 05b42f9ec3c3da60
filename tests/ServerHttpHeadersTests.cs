/*
 * Checks that ServerHttpHeaders yields exactly three environment headers whose values match what
 * DeviceInfoReader reports.
 */
using System.Linq;
using ManicTime.Client.ServerCommunication.V3;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Xunit;

namespace Tests
{
	public class ServerHttpHeadersTests
	{
		[Fact]
		public void Enumerate_GivesOneEnvironmentHeaderPerEntry_NamedInPascalCase()
		{
			var reader = new DeviceInfoReader();

			// The text after "-Env-" (5 characters) becomes the key, so a header ending
			// "-Env-DeviceName" is stored as "DeviceName".
			var headers = new ServerHttpHeaders(reader).Enumerate().ToDictionary(h => h.Key.Substring(h.Key.IndexOf("-Env-") + 5), h => h.Value);

			Assert.Equal(3, headers.Count);
			Assert.Equal(reader.ReadDeviceName(), headers["DeviceName"]);
			Assert.Equal(reader.ReadOSInformation(), headers["Os"]);
			Assert.Equal(reader.GetDeviceInfo().EnvironmentId, headers["EnvironmentId"]);
			// A second reader gives the same environment id, so the id stays the same across
			// reader instances.
			Assert.Equal(reader.GetDeviceInfo().EnvironmentId, new DeviceInfoReader().GetDeviceInfo().EnvironmentId);
		}
	}
}
