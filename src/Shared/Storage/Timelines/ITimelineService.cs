/*
 * Storage operations on timelines by key, implemented in memory by TimelineService. Methods taking
 * expectedLastChangeId act only when it equals the timeline's last committed public change, with
 * null meaning there is none yet. PreparePrivateChangesAsync and AddPublicChangesAsync together
 * move recorded private changes into the public log.
 */
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Timelines
{
	public interface ITimelineService
	{
		Task<Timeline> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken);
		Task<Timeline> CreateTimelineReplicaAsync(CreateTimeline createTimeline, CancellationToken cancellationToken);
		Task DeleteTimelineAsync(string timelineKey, MachineInfo machineInfo, CancellationToken cancellationToken);
		Task<Timeline> AddPublicChangesAsync(string timelineKey, RandomSequence expectedLastChangeId, Change[] changes, CancellationToken cancellationToken);
		Task<TimelineChanges> GetNewPublicChangesAsync(string timelineKey, RandomSequence afterChangeId, int maxChangeCount, CancellationToken cancellationToken);
		Task<TimelineChanges> PreparePrivateChangesAsync(string timelineKey, RandomSequence expectedLastChangeId, int maxChangeCount, CancellationToken cancellationToken);
	}
}
