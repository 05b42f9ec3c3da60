/*
 * A timeline's identity, schema and change logs. Its fields are copied from a CreateTimeline, and
 * it starts with its own empty public log. The private log is whatever is passed in: in
 * TimelineService that is null for a replica and a new log for the device's own timeline.
 */
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timelines.Diagnostics;

namespace Shared.Storage.Timelines
{
	public class Timeline
	{
		public Timeline(CreateTimeline createTimeline, ChangeLog privateChangeLog)
		{
			TimelineKey = createTimeline.TimelineKey;
			Name = createTimeline.Name;
			EnvironmentId = createTimeline.EnvironmentId;
			SystemEnvironment = createTimeline.SystemEnvironment;
			Schema = createTimeline.Schema;
			PrivateChangeLog = privateChangeLog;
		}

		public string TimelineKey { get; }
		public string Name { get; }
		public string EnvironmentId { get; }
		public SystemEnvironment SystemEnvironment { get; }
		public ChangeLogSchema Schema { get; }
		public ChangeLog PublicChangeLog { get; } = new ChangeLog();
		public ChangeLog PrivateChangeLog { get; }
	}
}
