/*
 * Carries the environment id, which DeviceInfoReader makes a GUID string hashed from the machine
 * name.
 */
namespace Oblatix.ManicTime.Shared.DeviceInformation
{
	public class DeviceInfo
	{
		public DeviceInfo(string environmentId)
		{
			EnvironmentId = environmentId;
		}

		public string EnvironmentId { get; }
	}
}
