/*
 * Declares how synchronization states are first set up from a local and a remote database. It also
 * declares how an exception during synchronization is handled, with both databases and the current
 * states available.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ManicTime.Client.Storage.Synchronization
{
	public interface ITimelineSynchronizationStateHandler
    {
		/// <summary>
		/// Prepares initial sync states by creating missing databases and so on.
		/// </summary>
		Task<TimelineSynchronizationStates> InitializeStatesAsync(ILocalTimelineSynchronizationDatabase local, IRemoteTimelineSynchronizationDatabase remote, CancellationToken cancellationToken);
		Task<bool> HandleSynchronizationExceptionAsync(Exception exception, ILocalTimelineSynchronizationDatabase local, IRemoteTimelineSynchronizationDatabase remote, TimelineSynchronizationStates states, CancellationToken cancellationToken);
	}
}
