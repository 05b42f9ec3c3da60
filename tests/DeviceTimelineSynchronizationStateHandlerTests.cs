/*
 * Tests how DeviceTimelineSynchronizationStateHandler pairs this device's local timeline with a
 * server master. The local side is a LocalTimelineSynchronizationDatabase, and the remote side
 * comes from StandIn.CreateRemoteAsync. Handler and Local are rebuilt on every read, so any state
 * a test sets up is seen only through the shared _service and _reader.
 */
using System;
using System.Threading.Tasks;
using ManicTime.Client;
using ManicTime.Client.Storage.Synchronization;
using ManicTime.Storage;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Xunit;
using static Tests.LocalTimelineSynchronizationDatabaseTests;

namespace Tests
{
	public class DeviceTimelineSynchronizationStateHandlerTests
	{
		private readonly TimelineService _service = new TimelineService();
		private readonly DeviceInfoReader _reader = new DeviceInfoReader();
		/// <summary>
		/// The "N" format gives 32 hex digits with no hyphens. A fresh key for each test instance
		/// keeps tests apart on the single server that StandIn shares across the process.
		/// </summary>
		private readonly string _key = Guid.NewGuid().ToString("N");

		private LocalTimelineSynchronizationDatabase Local => new LocalTimelineSynchronizationDatabase(_service, new TimelineLockService(), _reader);
		private DeviceTimelineSynchronizationStateHandler Handler => new DeviceTimelineSynchronizationStateHandler(_service, _reader, new SettingsServerTimeline(Schema.Name));

		private Task CreateTimelineAsync(string environmentId)
		{
			// The handler's result below reports this schema by the name "Activity" and this
			// timeline's name as "Device".
			return _service.CreateDeviceTimelineAsync(new CreateTimeline(_key, environmentId, "Device", null, TimelineSchemas.PublicSchemas[0]), default);
		}

		[Fact]
		public async Task InitializeStates_IsNullWhenThisDeviceHasNoTimeline()
		{
			// The timeline belongs to a different environment id, so the handler finds none for
			// this device and returns null instead of states.
			await CreateTimelineAsync("another-device");

			Assert.Null(await Handler.InitializeStatesAsync(Local, await StandIn.CreateRemoteAsync(), default));
		}

		[Fact]
		public async Task InitializeStates_CreatesAMissingMaster()
		{
			await CreateTimelineAsync(_reader.GetDeviceInfo().EnvironmentId);

			var states = await Handler.InitializeStatesAsync(Local, await StandIn.CreateRemoteAsync(), default);

			// The remote master is created from the local device timeline, taking its key, name
			// and schema.
			Assert.Equal((_key, _key, "Device", "Activity"), (states.Local.TimelineKey, states.Remote.TimelineKey, states.Remote.TimelineName, states.Remote.SchemaType.Name));
		}

		[Fact]
		public async Task InitializeStates_RepublishesTheMasterEmpty_WhenOnlyTheMasterHasPublicChanges()
		{
			var remote = await StandIn.CreateRemoteAsync();
			await CreateTimelineAsync(_reader.GetDeviceInfo().EnvironmentId);
			await remote.CreateTimelineMasterAsync(_key, "Device", Schema, false, default);
			await remote.AddPublicChangesAsync(_key, Schema, null, Changes("a1"), "lock", default);

			var states = await Handler.InitializeStatesAsync(Local, remote, default);

			// Both the handler's result and a fresh read from the server show no public change. So
			// the master was recreated empty, not just reported.
			Assert.Null(states.Remote.LastPublicChangeId);
			Assert.Null((await remote.GetTimelineStateAsync(_key, default)).LastPublicChangeId);
		}

		[Fact]
		public async Task HandleSynchronizationException_HandlesOnlyAMissingRemoteTimeline()
		{
			var remote = await StandIn.CreateRemoteAsync();
			// Record.ExceptionAsync captures what the server raises for an unknown key instead of
			// failing the test.
			var notFound = await Record.ExceptionAsync(() => remote.GetNewPublicChangesAsync(_key, RandomSequence.MinValue, 1, default));

			Assert.True(await Handler.HandleSynchronizationExceptionAsync(notFound, Local, remote, null, default));
			// A plain TimelineNotFoundException is the local kind, and the handler returns false
			// for it.
			Assert.False(await Handler.HandleSynchronizationExceptionAsync(new TimelineNotFoundException(_key), Local, remote, null, default));
		}
	}
}
