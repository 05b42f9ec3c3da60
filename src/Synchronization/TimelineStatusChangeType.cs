/*
 * Lists a timeline's status changes: started, completed, error.
 */
namespace ManicTime.Client.Synchronization
{
	public enum TimelineStatusChangeType { Started, Completed, ErrorOccured }
}
