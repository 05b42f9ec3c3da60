/*
 * Signals a remote timeline that was not found; only its key reaches the base exception.
 */
using Shared.Storage.Timelines;

namespace ManicTime.Client
{
    public class RemoteTimelineNotFoundException : TimelineNotFoundException
    {
        public RemoteTimelineNotFoundException(string timelineKey) : base(timelineKey)
        {
        }
    }
}
