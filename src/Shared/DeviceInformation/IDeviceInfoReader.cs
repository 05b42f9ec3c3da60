/*
 * Reads this device's name, OS description and DeviceInfo.
 */
namespace Oblatix.ManicTime.Shared.DeviceInformation
{
	public interface IDeviceInfoReader
	{
		string ReadDeviceName();
		string ReadOSInformation();
		DeviceInfo GetDeviceInfo();
	}
}
