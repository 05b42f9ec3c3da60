/*
 * True only for device-homed timelines whose schema name is one of the settings' names, compared
 * case-sensitively.
 */
using System.Linq;

namespace Shared.Storage.Timelines
{
	public static class TimelineExtensions
	{
		public static bool IsIncludedByServerTimeline(this Timeline timeline, TimelineHome home, SettingsServerTimeline settings)
		{
			return home == TimelineHome.Device && settings.DeviceSchemaNames.Contains(timeline.Schema.Type.Name);
		}
	}
}
