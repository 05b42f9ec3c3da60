/*
 * Picks a maximum change id from a change batch and its schema, and also reports a stop flag.
 */
using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace ManicTime.Client.ServerActivityUpdating
{
	public interface IActivityUpdateMaxChangeIdFilterProvider
	{
		RandomSequence GetMaxChangeId(Change[] changes, ChangeLogSchema schema, out bool stop);
	}
}
