/*
 * Where a timeline is homed; Device is its only value.
 */
namespace Shared.Storage.Timelines
{
	public enum TimelineHome { Device }
}
