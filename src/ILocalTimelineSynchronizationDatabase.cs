/*
 * Declares the local side of timeline synchronization. On top of the shared reads, it can create a
 * replica, delete a timeline with a reason, take private changes and add public changes.
 */
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace ManicTime.Client
{
	public interface ILocalTimelineSynchronizationDatabase : ITimelineSynchronizationDatabase
	{
		Task<TimelineSynchronizationState> CreateTimelineReplicaAsync(string timelineKey, string name, ChangeLogSchemaType schemaType, string environmentId, CancellationToken cancellationToken);
		Task DeleteTimelineAsync(string timelineKey, string reason, CancellationToken cancellationToken);
		Task<Change[]> PrepareAndGetPrivateChangesAsync(string timelineKey, RandomSequence expectedLastChangeId, int maxChangeCount, CancellationToken cancellationToken);
		/// <summary>
		/// Returns the timeline's synchronization state, as the create call does, so the caller can
		/// continue from the new position.
		/// </summary>
		Task<TimelineSynchronizationState> AddPublicChangesAsync(string timelineKey, RandomSequence expectedLastChangeId, Change[] changes, CancellationToken cancellationToken);
	}
}
