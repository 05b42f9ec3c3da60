/*
 * Everything needed to create a timeline. TimelineService's create methods take it, and Timeline
 * copies it field by field. SystemEnvironment may be null, as it is in the example.
 */
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timelines.Diagnostics;

namespace Shared.Storage.Timelines
{
	public class CreateTimeline
	{
		public CreateTimeline(string timelineKey, string environmentId, string name, SystemEnvironment systemEnvironment, ChangeLogSchema schema)
		{
			TimelineKey = timelineKey;
			EnvironmentId = environmentId;
			Name = name;
			SystemEnvironment = systemEnvironment;
			Schema = schema;
		}

		public string TimelineKey { get; }
		public string EnvironmentId { get; }
		public string Name { get; }
		public SystemEnvironment SystemEnvironment { get; }
		public ChangeLogSchema Schema { get; }
	}
}
