/*
 * Describes a device as string pairs under the keys deviceName and os, plus environmentId when
 * built by CreateCurrent. Values may be null. Dictionary.Add throws on a repeated key, so each key
 * is added once.
 */
using System.Collections.Generic;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Oblatix.ManicTime.Shared.SystemInformation;

namespace Shared.Storage.Timelines.Diagnostics
{
	/// <summary>
	/// What a device tells about itself, as key/value pairs.
	/// </summary>
	public class SystemEnvironment : Dictionary<string, string>
	{
		public SystemEnvironment(string deviceName, string osInformation)
		{
			Add("deviceName", deviceName);
			Add("os", osInformation);
		}

		public static SystemEnvironment CreateCurrent(SystemInfo systemInfo, DeviceInfo deviceInfo)
		{
			return new SystemEnvironment(systemInfo.DeviceName, systemInfo.OSInformation)
			{
				{ "environmentId", deviceInfo.EnvironmentId },
			};
		}
	}
}
