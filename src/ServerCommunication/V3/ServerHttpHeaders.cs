/*
 * Turns the current system and device environment into HTTP header pairs, each named with a shared
 * prefix and the key in PascalCase form.
 */
using System.Collections.Generic;
using System.Linq;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.SystemInformation;
using Shared.Storage.Timelines.Diagnostics;

namespace ManicTime.Client.ServerCommunication.V3
{
    public class ServerHttpHeaders
    {
        private readonly IDeviceInfoReader _deviceInfoReader;

        public ServerHttpHeaders(IDeviceInfoReader deviceInfoReader)
        {
            _deviceInfoReader = deviceInfoReader;
        }

        public IEnumerable<KeyValuePair<string, string>> Enumerate()
        {
            // The environment is built from a fresh device-info read on each call, and the Select
            // mapping runs lazily as the result is enumerated.
            return
                SystemEnvironment.CreateCurrent(SystemInfo.Current, _deviceInfoReader.GetDeviceInfo()).
                Select(kv => SystemHeader(kv.Key, kv.Value));
        }

        private static KeyValuePair<string, string> SystemHeader(string name, string value)
        {
            // The value is passed through unchanged; only the name gets the ManicTime-Env- prefix.
            return new KeyValuePair<string, string>($"ManicTime-Env-{name.ToPascalCase()}", value);
        }
    }
}
