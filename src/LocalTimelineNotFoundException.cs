/*
 * Signals that a timeline key has no local timeline, passing the key to the base not-found
 * exception.
 */
using Shared.Storage.Timelines;

namespace ManicTime.Client
{
    public class LocalTimelineNotFoundException : TimelineNotFoundException
    {
        public LocalTimelineNotFoundException(string timelineKey) : base(timelineKey)
        {          
        }
    }
}
