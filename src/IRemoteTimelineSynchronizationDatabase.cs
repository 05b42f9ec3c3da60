/*
 * Declares the remote side of timeline synchronization. On top of the shared reads, it can find
 * the server's own timeline for a schema, create or overwrite a master timeline, add public
 * changes under a lock key and release that lock.
 */
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace ManicTime.Client
{
	public interface IRemoteTimelineSynchronizationDatabase : ITimelineSynchronizationDatabase
	{
		Task<TimelineSynchronizationState> GetServerTimelineStateAsync(string schemaName, CancellationToken cancellationToken);
		Task<TimelineSynchronizationState> CreateTimelineMasterAsync(string timelineKey, string name, ChangeLogSchemaType schemaType, bool overwriteIfExists, CancellationToken cancellationToken);
		Task<TimelineSynchronizationState> AddPublicChangesAsync(string timelineKey, ChangeLogSchemaType schemaType, RandomSequence expectedLastChangeId, Change[] changes, string publicChangeLogLockKey, CancellationToken cancellationToken);
		/// <summary>
		/// The web implementation in this document always throws NotSupportedException here.
		/// </summary>
		Task UnlockPublicIfLockedAsync(string timelineKey, string lockKey, CancellationToken cancellationToken);
	}
}
