/*
 * Read access to every kept timeline; TimelineService returns a snapshot array.
 */
using System.Collections.Generic;

namespace Shared.Storage.Timelines.Caching
{
	public interface ITimelineCache
	{
		IEnumerable<Timeline> Timelines { get; }
	}
}
