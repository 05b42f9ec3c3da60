using System;
using System.Security.Cryptography;
using System.Text;
using Oblatix.ManicTime.Shared.SystemInformation;

namespace Oblatix.ManicTime.Shared.DeviceInformation
{
	/// <summary>
	/// Reads this machine's name and operating system; its environment id is derived from the
	/// machine's name, so it stays the same from run to run.
	/// </summary>
	public class DeviceInfoReader : IDeviceInfoReader
	{
		public string ReadDeviceName()
		{
			return SystemInfo.Current.DeviceName;
		}

		public string ReadOSInformation()
		{
			return SystemInfo.Current.OSInformation;
		}

		public DeviceInfo GetDeviceInfo()
		{
			var hash = SHA256.HashData(Encoding.UTF8.GetBytes(ReadDeviceName()));
			return new DeviceInfo(new Guid(hash.AsSpan(0, 16)).ToString());
		}
	}
}
