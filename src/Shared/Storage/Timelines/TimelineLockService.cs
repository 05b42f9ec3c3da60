/*
 * Serializes updates per timeline key with a semaphore of count one, created on first use.
 * LockTimelineForUpdateAsync waits up to timeout, then returns a TimelineLock whose Dispose frees
 * the key.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Storage.Timelines
{
	/// <summary>
	/// One lock per timeline key; what LockTimelineForUpdateAsync returns releases it.
	/// </summary>
	public class TimelineLockService
	{
		private readonly ConcurrentDictionary<string, SemaphoreSlim> _locks = new ConcurrentDictionary<string, SemaphoreSlim>();

		public async Task<IDisposable> LockTimelineForUpdateAsync(string timelineKey, TimeSpan timeout, CancellationToken cancellationToken)
		{
			var semaphore = _locks.GetOrAdd(timelineKey, _ => new SemaphoreSlim(1, 1));
			// Not reentrant: a holder that locks the same key again waits out the timeout and gets
			// TimeoutException.
			if (!await semaphore.WaitAsync(timeout, cancellationToken).ConfigureAwait(false))
				throw new TimeoutException($"Timeline '{timelineKey}' stayed locked for {timeout}.");
			return new TimelineLock(semaphore);
		}
	}
}
