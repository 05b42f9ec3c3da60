/*
 * Thrown with the key when no timeline has it.
 */
using System;

namespace Shared.Storage.Timelines
{
	public class TimelineNotFoundException : Exception
	{
		public TimelineNotFoundException(string timelineKey) : base($"Timeline '{timelineKey}' was not found.")
		{
		}
	}
}
