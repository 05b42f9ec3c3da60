/*
 * Names two actions for a synchronization conflict: republish, merge.
 */
namespace ManicTime.Client
{
	public enum SynchronizationConflictAction { Republish,
		Merge, }
}
