using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs;

namespace ManicTime.Client.Synchronization
{
	/// <summary>
	/// Picks a maximum change id from a change batch, reporting a stop flag.
	/// </summary>
	public interface ITimelineSynchronizerMaxChangeIdFilterProvider
	{
		RandomSequence GetMaxChangeId(Change[] changes, out bool stop);
	}
}
