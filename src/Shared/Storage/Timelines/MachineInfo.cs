/*
 * A device description paired with a reason text, handed to ITimelineService.DeleteTimelineAsync.
 */
using Shared.Storage.Timelines.Diagnostics;

namespace Shared.Storage.Timelines
{
	public class MachineInfo
	{
		public MachineInfo(SystemEnvironment systemEnvironment, string reason)
		{
			SystemEnvironment = systemEnvironment;
			Reason = reason;
		}

		public SystemEnvironment SystemEnvironment { get; }
		public string Reason { get; }
	}
}
