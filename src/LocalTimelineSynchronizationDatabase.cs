/*
 * Adapts a timeline service to the synchronization database interface and turns each returned
 * timeline into a synchronization state snapshot. Methods that change a timeline first take an
 * update lock for its key, with a five-second timeout, and hold it until the service call
 * finishes: adding public changes, creating a replica, deleting and preparing private changes.
 * Reading the state and reading new public changes run without that lock. Device name and OS
 * information are read again on each create or delete call.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.DeviceInformation;
using ManicTime.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Shared.Storage.Timelines.Diagnostics;

namespace ManicTime.Client
{
    public class LocalTimelineSynchronizationDatabase : ILocalTimelineSynchronizationDatabase
    {
        private readonly ITimelineService _timelineService;
        private readonly TimelineLockService _timelineLockService;
        private readonly IDeviceInfoReader _deviceInfoReader;
        /// <summary>
        /// Every lock request gets this timeout; the lock service decides what happens when the
        /// wait runs out.
        /// </summary>
        private static readonly TimeSpan TimelineLockTimeout = TimeSpan.FromSeconds(5);

        public LocalTimelineSynchronizationDatabase(ITimelineService timelineService,
            TimelineLockService timelineLockService, IDeviceInfoReader deviceInfoReader)
        {
            _timelineService = timelineService;
            _timelineLockService = timelineLockService;
            _deviceInfoReader = deviceInfoReader;
        }

        public async Task<TimelineSynchronizationState> GetTimelineStateAsync(string timelineKey,
            CancellationToken cancellationToken)
        {
            var timeline = await _timelineService.GetTimelineAsync(timelineKey, cancellationToken);

            // A missing timeline gives null rather than an exception, so callers must check for
            // null.
            return timeline == null ? null : CreateTimelineSynchronizationState(timeline);
        }

        public async Task<TimelineSynchronizationState> AddPublicChangesAsync(string timelineKey,
            RandomSequence expectedLastChangeId, Change[] changes, CancellationToken cancellationToken)
        {
            // The using block disposes the lock after the service call, even when it throws, so a
            // failed append does not leave the timeline locked.
            using (await LockTimelineForUpdateAsync(timelineKey, cancellationToken).ConfigureAwait(false))
            {
                var timeline =
                    await _timelineService.AddPublicChangesAsync(timelineKey, expectedLastChangeId, changes,
                        cancellationToken)
                        .ConfigureAwait(false);

                return CreateTimelineSynchronizationState(timeline);
            }
        }

        public async Task<TimelineSynchroniationChanges> GetNewPublicChangesAsync(string timelineKey,
            RandomSequence afterChangeId, int maxChangeCount, CancellationToken cancellationToken)
        {
            // A DBConcurrencyException from the read is caught and turned into a null result; any
            // other exception propagates to the caller.
            try
            {
                var changes = await _timelineService.GetNewPublicChangesAsync(timelineKey, afterChangeId, maxChangeCount,
                    cancellationToken).ConfigureAwait(false);

                return new TimelineSynchroniationChanges(CreateTimelineSynchronizationState(changes.Timeline),
                    changes.Changes);
            }
            catch (DBConcurrencyException)
            {
                return null;
            }
        }

        public async Task<TimelineSynchronizationState> CreateTimelineReplicaAsync(string timelineKey, string name,
            ChangeLogSchemaType schemaType,
            string environmentId, CancellationToken cancellationToken)
        {
            using (await LockTimelineForUpdateAsync(timelineKey, cancellationToken).ConfigureAwait(false))
            {
                var systemEnvironment = new SystemEnvironment(_deviceInfoReader.ReadDeviceName(),
                    _deviceInfoReader.ReadOSInformation());

                // First throws InvalidOperationException when no public schema has both the same
                // name and the same version, for example a version that is not in PublicSchemas.
                var changeLogSchema =
                    TimelineSchemas.PublicSchemas.First(s => s.Type.Name == schemaType.Name && s.Type.Version == schemaType.Version);

                var createTimeline =
                    new CreateTimeline(timelineKey, environmentId, name, systemEnvironment, changeLogSchema);

                var timeline = await _timelineService.CreateTimelineReplicaAsync(createTimeline, cancellationToken)
                    .ConfigureAwait(false);

                return CreateTimelineSynchronizationState(timeline);
            }
        }

        public async Task DeleteTimelineAsync(string timelineKey, string reason, CancellationToken cancellationToken)
        {
            using (await LockTimelineForUpdateAsync(timelineKey, cancellationToken).ConfigureAwait(false))
            {
                var systemEnvironment = new SystemEnvironment(_deviceInfoReader.ReadDeviceName(),
                    _deviceInfoReader.ReadOSInformation());

                // The reason travels with the device environment inside MachineInfo, so the delete
                // records which machine asked for it and why.
                await _timelineService.DeleteTimelineAsync(timelineKey, new MachineInfo(systemEnvironment, reason), cancellationToken).ConfigureAwait(false);
            }
        }

        public async Task<Change[]> PrepareAndGetPrivateChangesAsync(string timelineKey,
            RandomSequence expectedLastChangeId, int maxChangeCount, CancellationToken cancellationToken)
        {
            using (await LockTimelineForUpdateAsync(timelineKey, cancellationToken).ConfigureAwait(false))
            {
                // Only the Changes of the service result are returned; the rest of that result is
                // dropped.
                return (await _timelineService.PreparePrivateChangesAsync(timelineKey, expectedLastChangeId, maxChangeCount,
                        cancellationToken)
                    .ConfigureAwait(false)).Changes;
            }
        }

        private Task<IDisposable> LockTimelineForUpdateAsync(string timelineKey, CancellationToken cancellationToken)
        {
            return _timelineLockService.LockTimelineForUpdateAsync(timelineKey, TimelineLockTimeout, cancellationToken);
        }

        /// <summary>
        /// PublicChangeLog is read without a null check, so every timeline passed in needs a public
        /// log. A private log with no committed range gives false for the has-private-changes flag
        /// and false for the no-private-log flag, and a missing private log gives false and true. A
        /// public log with no committed range gives a null last change id.
        /// </summary>
        private static TimelineSynchronizationState CreateTimelineSynchronizationState(Timeline timeline)
        {
            return new TimelineSynchronizationState(timeline.TimelineKey, timeline.Name,
                timeline.EnvironmentId,
                timeline.Schema.Type,
                timeline.PublicChangeLog.CommitedRange?.To,
                timeline.PrivateChangeLog?.CommitedRange?.To != null,
                timeline.PublicChangeLog.LastGarbageCollectedChangeId,
                timeline.PrivateChangeLog == null
                );
        }
    }
}
