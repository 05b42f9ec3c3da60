/*
 * Machine name and operating-system description; Current reads both once, when the type is
 * initialized.
 */
using System;
using System.Runtime.InteropServices;

namespace Oblatix.ManicTime.Shared.SystemInformation
{
	public class SystemInfo
	{
		public static readonly SystemInfo Current = new SystemInfo();

		public string DeviceName { get; } = Environment.MachineName;
		public string OSInformation { get; } = RuntimeInformation.OSDescription;
	}
}
