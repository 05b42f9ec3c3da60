/*
 * Releases the held timeline semaphore on Dispose; disposing it twice throws
 * SemaphoreFullException.
 */
using System;
using System.Threading;

namespace Shared.Storage.Timelines
{
	public class TimelineLock : IDisposable
	{
		private readonly SemaphoreSlim _semaphore;

		public TimelineLock(SemaphoreSlim semaphore)
		{
			_semaphore = semaphore;
		}

		public void Dispose()
		{
			_semaphore.Release();
		}
	}
}
