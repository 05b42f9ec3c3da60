/*
 * InitializeStatesAsync finds the cached timeline whose environment matches this device and which
 * the settings server timeline includes for the Device home. It then reads that timeline's local
 * state and ensures a remote master exists. HandleSynchronizationExceptionAsync decides by
 * exception type alone.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.DeviceInformation;
using ManicTime.Client.Synchronization;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.Caching;

namespace ManicTime.Client.Storage.Synchronization
{
    // This should be used with/after synchronization process.
    // It's purpose is to check if device timeline has local/remote counter pair and to reset it.
    public class DeviceTimelineSynchronizationStateHandler : ITimelineSynchronizationStateHandler
    {
        private readonly ITimelineCache _timelineCache;
        private readonly IDeviceInfoReader _deviceInfoReader;
        private readonly SettingsServerTimeline _settingsServerTimeline;

        public DeviceTimelineSynchronizationStateHandler(ITimelineCache timelineCache, IDeviceInfoReader deviceInfoReader, SettingsServerTimeline settingsServerTimeline)
        {
            _timelineCache = timelineCache;
            _deviceInfoReader = deviceInfoReader;
            _settingsServerTimeline = settingsServerTimeline;
        }

        public async Task<TimelineSynchronizationStates> InitializeStatesAsync(ILocalTimelineSynchronizationDatabase local, IRemoteTimelineSynchronizationDatabase remote, CancellationToken cancellationToken)
        {
            var deviceEnvironmentId = _deviceInfoReader.GetDeviceInfo().EnvironmentId;
            // FirstOrDefault takes only the first match, so if several cached timelines share the
            // environment, the rest are ignored.
            var timeline =
                _timelineCache.Timelines.
                    FirstOrDefault(t => t.EnvironmentId == deviceEnvironmentId && t.IsIncludedByServerTimeline(TimelineHome.Device, _settingsServerTimeline));
            var localState = timeline == null
                ? null
                : await local.GetTimelineStateAsync(timeline.TimelineKey, cancellationToken).ConfigureAwait(false);
            // Either no matching timeline or no local state returns null instead of a states pair.
            if (localState == null)
                return null;
            var remoteState = await remote.GetTimelineStateAsync(timeline.TimelineKey, cancellationToken).ConfigureAwait(false);
            // A missing remote timeline is created as a master from the local key, name and
            // schema, passing false, unlike the true passed below.
            if (remoteState == null)
                remoteState = await remote.CreateTimelineMasterAsync(localState.TimelineKey, localState.TimelineName, localState.SchemaType, false, cancellationToken).ConfigureAwait(false);
            // Local has no public change id yet, but remote has one, which is the counter pair the
            // class comment says to reset, so the master is created again with true.
            if (localState.LastPublicChangeId == null && remoteState.LastPublicChangeId != null)
                remoteState = await remote.CreateTimelineMasterAsync(localState.TimelineKey, localState.TimelineName, localState.SchemaType, true, cancellationToken).ConfigureAwait(false);
            return new TimelineSynchronizationStates(localState, remoteState);
        }

        public Task<bool> HandleSynchronizationExceptionAsync(
            Exception exception,
            ILocalTimelineSynchronizationDatabase local, IRemoteTimelineSynchronizationDatabase remote, TimelineSynchronizationStates states,
            CancellationToken cancellationToken)
        {
            // Only RemoteTimelineNotFoundException gives true; any other exception gives false,
            // and the states and databases are left untouched.
            return Task.FromResult(exception is RemoteTimelineNotFoundException);
        }
    }
}
