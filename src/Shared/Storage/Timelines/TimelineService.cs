/*
 * Stores timelines in a dictionary keyed by timeline key, and every method that reads or writes
 * the dictionary holds a lock on it. Publishing takes two steps. PreparePrivateChangesAsync marks
 * up to maxChangeCount private changes as the pending batch. AddPublicChangesAsync then appends a
 * batch to the public log, commits all of it, drops those ids from the private log and clears the
 * pending mark. Calls that take expectedLastChangeId first check it against the last committed
 * public change and throw DBConcurrencyException on a mismatch. Every method completes
 * synchronously.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Storage;
using Shared.Storage.Timelines.Caching;
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Timelines
{
	/// <summary>
	/// Keeps the timelines in memory. A replica has only a public change log; the device's own
	/// timeline also has a private one, which holds the recorded changes until they are published.
	/// </summary>
	public class TimelineService : ITimelineService, ITimelineCache
	{
		/// <summary>
		/// Add throws ArgumentException when a key is already present.
		/// </summary>
		private readonly Dictionary<string, Timeline> _timelines = new Dictionary<string, Timeline>();

		public IEnumerable<Timeline> Timelines
		{
			get
			{
				// Copies the values inside the lock, so callers enumerate a snapshot that later
				// adds and removes leave unchanged.
				lock (_timelines)
					return _timelines.Values.ToArray();
			}
		}

		public Task<Timeline> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken)
		{
			// A missing key gives a null timeline here, unlike Get, which throws
			// TimelineNotFoundException.
			lock (_timelines)
				return Task.FromResult(_timelines.GetValueOrDefault(timelineKey));
		}

		public Task<Timeline> CreateTimelineReplicaAsync(CreateTimeline createTimeline, CancellationToken cancellationToken)
		{
			return Task.FromResult(Add(new Timeline(createTimeline, null)));
		}

		public Task<Timeline> CreateDeviceTimelineAsync(CreateTimeline createTimeline, CancellationToken cancellationToken)
		{
			return Task.FromResult(Add(new Timeline(createTimeline, new ChangeLog())));
		}

		public Task AddPrivateChangesAsync(string timelineKey, Change[] changes, CancellationToken cancellationToken)
		{
			lock (_timelines)
				Get(timelineKey).PrivateChangeLog.Changes.AddRange(changes);
			return Task.CompletedTask;
		}

		public Task DeleteTimelineAsync(string timelineKey, MachineInfo machineInfo, CancellationToken cancellationToken)
		{
			lock (_timelines)
			{
				if (!_timelines.Remove(timelineKey))
					throw new TimelineNotFoundException(timelineKey);
			}
			return Task.CompletedTask;
		}

		public Task<Timeline> AddPublicChangesAsync(string timelineKey, RandomSequence expectedLastChangeId, Change[] changes, CancellationToken cancellationToken)
		{
			lock (_timelines)
			{
				var timeline = GetExpected(timelineKey, expectedLastChangeId);
				timeline.PublicChangeLog.Changes.AddRange(changes);
				// Every public change is committed at once: adding 3 changes to an empty log makes
				// CommitedCount 3, and CommitedRange.To becomes the third change's id.
				timeline.PublicChangeLog.CommitedCount = timeline.PublicChangeLog.Changes.Count;
				if (timeline.PrivateChangeLog != null)
				{
					// Removes each published id from the private log, then clears the pending mark
					// so that the next prepare picks a fresh batch from what is left.
					timeline.PrivateChangeLog.Changes.RemoveAll(c => changes.Any(p => p.Id.Equals(c.Id)));
					timeline.PrivateChangeLog.CommitedCount = 0;
				}
				return Task.FromResult(timeline);
			}
		}

		public Task<TimelineChanges> GetNewPublicChangesAsync(string timelineKey, RandomSequence afterChangeId, int maxChangeCount, CancellationToken cancellationToken)
		{
			lock (_timelines)
			{
				var timeline = Get(timelineKey);
				var changes = timeline.PublicChangeLog.Changes;
				// With ids a, b, c in the log and afterChangeId b, start is 2 and only c is
				// returned. An id not in the log makes FindIndex give -1, so start is 0, which the
				// next check rejects.
				var start = afterChangeId.IsMinValue ? 0 : changes.FindIndex(c => c.Id.Equals(afterChangeId)) + 1;
				if (start == 0 && !afterChangeId.IsMinValue)
					throw new DBConcurrencyException($"Change '{afterChangeId}' is not in the public log of '{timelineKey}'.");
				// maxChangeCount caps the batch; past the end, Skip and Take give fewer changes or
				// none.
				return Task.FromResult(new TimelineChanges(timeline, changes.Skip(start).Take(maxChangeCount).ToArray()));
			}
		}

		/// <summary>
		/// The prepared batch stays the same until it is published.
		/// </summary>
		public Task<TimelineChanges> PreparePrivateChangesAsync(string timelineKey, RandomSequence expectedLastChangeId, int maxChangeCount, CancellationToken cancellationToken)
		{
			lock (_timelines)
			{
				var timeline = GetExpected(timelineKey, expectedLastChangeId);
				// A replica has no private log, so a throwaway empty log yields an empty batch.
				var log = timeline.PrivateChangeLog ?? new ChangeLog();
				// A batch is chosen only when none is pending. With 5 private changes and
				// maxChangeCount 3, CommitedCount becomes 3, and later calls return those same 3
				// until AddPublicChangesAsync resets the count.
				if (log.CommitedCount == 0)
					log.CommitedCount = Math.Min(maxChangeCount, log.Changes.Count);
				return Task.FromResult(new TimelineChanges(timeline, log.Changes.Take(log.CommitedCount).ToArray()));
			}
		}

		private Timeline Add(Timeline timeline)
		{
			lock (_timelines)
				_timelines.Add(timeline.TimelineKey, timeline);
			return timeline;
		}

		private Timeline Get(string timelineKey)
		{
			// Callers already hold the dictionary lock; Get does not take it itself.
			return _timelines.TryGetValue(timelineKey, out var timeline) ? timeline : throw new TimelineNotFoundException(timelineKey);
		}

		private Timeline GetExpected(string timelineKey, RandomSequence expectedLastChangeId)
		{
			var timeline = Get(timelineKey);
			// object.Equals counts two nulls as equal, so a log with no committed change matches a
			// null expected id. Otherwise the ids compare by value through RandomSequence.Equals.
			if (!Equals(timeline.PublicChangeLog.CommitedRange?.To, expectedLastChangeId))
				throw new DBConcurrencyException($"The last public change of '{timelineKey}' is not '{expectedLastChangeId}'.");
			return timeline;
		}
	}
}
