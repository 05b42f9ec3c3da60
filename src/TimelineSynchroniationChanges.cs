using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs;

namespace ManicTime.Client
{
	/// <summary>
	/// A batch of public changes: the local store gives it with the timeline's state, the remote
	/// store with the id it started after and the id to continue from.
	/// </summary>
	public class TimelineSynchroniationChanges
	{
		public TimelineSynchroniationChanges(TimelineSynchronizationState state, Change[] changes)
		{
			State = state;
			Changes = changes;
		}

		public TimelineSynchroniationChanges(RandomSequence startId, RandomSequence nextId, Change[] changes)
		{
			StartId = startId;
			NextId = nextId;
			Changes = changes;
		}

		public TimelineSynchronizationState State { get; }
		public RandomSequence StartId { get; }
		public RandomSequence NextId { get; }
		public Change[] Changes { get; }
	}
}
