/*
 * A snapshot of one timeline's synchronization state, set once in the constructor: lastChangeId
 * becomes LastPublicChangeId and name becomes TimelineName. The example passes LastPublicChangeId
 * back as the expected last id when it adds public changes. It also uses the master state's
 * SchemaType, TimelineName and EnvironmentId to create a replica.
 */
using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace ManicTime.Client
{
	public class TimelineSynchronizationState
	{
		public TimelineSynchronizationState(string timelineKey, string name, string environmentId, ChangeLogSchemaType schemaType,
			RandomSequence lastChangeId, bool isPublicLocked, RandomSequence lastGarbageCollectedChangeId, bool isEmpty)
		{
			TimelineKey = timelineKey;
			TimelineName = name;
			EnvironmentId = environmentId;
			SchemaType = schemaType;
			LastPublicChangeId = lastChangeId;
			IsPublicLocked = isPublicLocked;
			LastGarbageCollectedChangeId = lastGarbageCollectedChangeId;
			IsEmpty = isEmpty;
		}

		public string TimelineKey { get; }
		public string TimelineName { get; }
		public string EnvironmentId { get; }
		public ChangeLogSchemaType SchemaType { get; }
		public RandomSequence LastPublicChangeId { get; }
		public bool IsPublicLocked { get; }
		public RandomSequence LastGarbageCollectedChangeId { get; }
		public bool IsEmpty { get; }
	}
}
