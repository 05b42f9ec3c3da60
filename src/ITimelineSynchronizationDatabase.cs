/*
 * Defines the reads that both sides share: a timeline's synchronization state, and a bounded batch
 * of public changes after a given change id.
 */
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Storage;

namespace ManicTime.Client
{
	public interface ITimelineSynchronizationDatabase
	{
		Task<TimelineSynchronizationState> GetTimelineStateAsync(string timelineKey, CancellationToken cancellationToken);
		Task<TimelineSynchroniationChanges> GetNewPublicChangesAsync(string timelineKey, RandomSequence afterChangeId, int maxChangeCount, CancellationToken cancellationToken);
	}
}
