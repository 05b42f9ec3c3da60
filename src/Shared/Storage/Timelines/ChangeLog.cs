using System.Collections.Generic;
using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs;

namespace Shared.Storage.Timelines
{
	/// <summary>
	/// The changes of one log in their order; the first CommitedCount of them are committed (all of
	/// a public log, the prepared ones of a private log).
	/// </summary>
	public class ChangeLog
	{
		public List<Change> Changes { get; } = new List<Change>();
		public int CommitedCount { get; set; }
		public ChangeRange CommitedRange => CommitedCount == 0 ? null : new ChangeRange(Changes[CommitedCount - 1].Id);
		public RandomSequence LastGarbageCollectedChangeId { get; }
	}
}
