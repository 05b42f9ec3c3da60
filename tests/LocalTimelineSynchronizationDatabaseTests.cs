/*
 * Tests LocalTimelineSynchronizationDatabase over a TimelineService and a TimelineLockService. The
 * class also supplies Schema, Changes and Ids, which the other test classes import through using
 * static. The tests cover creating a replica, appending that must name the current last id,
 * paging, preparing private changes under a public lock, deleting, and waiting on per-key locks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using ManicTime.Client;
using ManicTime.Storage;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Xunit;

namespace Tests
{
	public class LocalTimelineSynchronizationDatabaseTests
	{
		public static readonly ChangeLogSchemaType Schema = TimelineSchemas.PublicSchemas[0].Type;
		private readonly TimelineService _service = new TimelineService();
		private readonly TimelineLockService _locks = new TimelineLockService();
		/// <summary>
		/// The database is built on the same _locks the test holds directly, so a test can block
		/// its writes.
		/// </summary>
		private readonly LocalTimelineSynchronizationDatabase _local;

		public LocalTimelineSynchronizationDatabaseTests()
		{
			_local = new LocalTimelineSynchronizationDatabase(_service, _locks, new DeviceInfoReader());
		}

		public static Change[] Changes(params string[] ids)
		{
			// Changes("a1", "a2") gives two changes with ids parsed from "a1" and "a2", each with
			// a single "Name" value equal to its id.
			return ids.Select(id => new Change(RandomSequence.Parse(id), new Dictionary<string, object> { { "Name", id } })).ToArray();
		}

		public static string[] Ids(Change[] changes)
		{
			return changes.Select(c => c.Id.ToString()).ToArray();
		}

		[Fact]
		public async Task CreateTimelineReplica_KeepsKeyNameAndEnvironment_AndRefusesAnUnknownSchema()
		{
			var state = await _local.CreateTimelineReplicaAsync("k1", "Work", Schema, "env1", default);

			Assert.Equal(("k1", "Work", "env1", Schema), (state.TimelineKey, state.TimelineName, state.EnvironmentId, state.SchemaType));
			Assert.Null(state.LastPublicChangeId);
			// A replica records this device's name in SystemEnvironment under "deviceName".
			Assert.Equal(new DeviceInfoReader().ReadDeviceName(), (await _service.GetTimelineAsync("k1", default)).SystemEnvironment["deviceName"]);
			// A server schema is refused with InvalidOperationException, and the next assertion
			// shows nothing was stored under k2.
			await Assert.ThrowsAsync<InvalidOperationException>(() =>
				_local.CreateTimelineReplicaAsync("k2", "Server", StorageServerChangeLogSchemaType.TimelineStorageServer, "env1", default));
			Assert.Null(await _service.GetTimelineAsync("k2", default));
		}

		[Fact]
		public async Task GetTimelineState_IsNullForAKeyWithNoTimeline()
		{
			await _local.CreateTimelineReplicaAsync("k1", "Work", Schema, "env1", default);

			Assert.Equal("Work", (await _local.GetTimelineStateAsync("k1", default)).TimelineName);
			Assert.Null(await _local.GetTimelineStateAsync("k2", default));
		}

		[Fact]
		public async Task AddPublicChanges_AppendsAfterTheExpectedId_AndRefusesAnyOther()
		{
			await _local.CreateTimelineReplicaAsync("k1", "Work", Schema, "env1", default);

			// An empty log expects null as its last id. Each later append must pass the last id
			// returned by the one before.
			var state = await _local.AddPublicChangesAsync("k1", null, Changes("a1", "a2"), default);
			state = await _local.AddPublicChangesAsync("k1", state.LastPublicChangeId, Changes("a3"), default);

			Assert.Equal(RandomSequence.Parse("a3"), state.LastPublicChangeId);
			// The log ends at a3, so naming a2 as the expected last id throws
			// DBConcurrencyException and appends nothing.
			await Assert.ThrowsAsync<DBConcurrencyException>(() => _local.AddPublicChangesAsync("k1", RandomSequence.Parse("a2"), Changes("a4"), default));
		}

		[Fact]
		public async Task GetNewPublicChanges_GivesAtMostTheCountAfterTheId_AndNullForAnIdTheLogDoesNotHold()
		{
			await _local.CreateTimelineReplicaAsync("k1", "Work", Schema, "env1", default);
			await _local.AddPublicChangesAsync("k1", null, Changes("a1", "a2", "a3"), default);

			// MinValue reads from the start, and the count caps the batch at a1 and a2. State
			// still reports a3, the log's end.
			var first = await _local.GetNewPublicChangesAsync("k1", RandomSequence.MinValue, 2, default);
			// Only ids after a2 are returned, so asking for 2 yields just a3.
			var rest = await _local.GetNewPublicChangesAsync("k1", RandomSequence.Parse("a2"), 2, default);

			Assert.Equal(new[] { "a1", "a2" }, Ids(first.Changes));
			Assert.Equal(RandomSequence.Parse("a3"), first.State.LastPublicChangeId);
			Assert.Equal(new[] { "a3" }, Ids(rest.Changes));
			// An id missing from the log gives null rather than an empty batch.
			Assert.Null(await _local.GetNewPublicChangesAsync("k1", RandomSequence.Parse("ff"), 2, default));
		}

		[Fact]
		public async Task PrepareAndGetPrivateChanges_LocksThePublicLogUntilTheBatchIsPublished()
		{
			await _service.CreateDeviceTimelineAsync(new CreateTimeline("d1", "env1", "Device", null, TimelineSchemas.PublicSchemas[0]), default);
			await _service.AddPrivateChangesAsync("d1", Changes("b1", "b2", "b3"), default);

			// Takes up to 2 private changes after null, returning b1 and b2, and marks the public
			// log locked.
			var prepared = await _local.PrepareAndGetPrivateChangesAsync("d1", null, 2, default);
			Assert.Equal(new[] { "b1", "b2" }, Ids(prepared));
			Assert.True((await _local.GetTimelineStateAsync("d1", default)).IsPublicLocked);
			// While the log is locked, a second prepare returns the same batch even with a larger
			// count, not b1 to b3.
			Assert.Equal(Ids(prepared), Ids(await _local.PrepareAndGetPrivateChangesAsync("d1", null, 3, default)));

			// Publishing the prepared batch moves the last id to b2 and clears the lock.
			var state = await _local.AddPublicChangesAsync("d1", null, prepared, default);
			Assert.Equal(RandomSequence.Parse("b2"), state.LastPublicChangeId);
			Assert.False(state.IsPublicLocked);
			Assert.Equal(new[] { "b3" }, Ids(await _local.PrepareAndGetPrivateChangesAsync("d1", state.LastPublicChangeId, 2, default)));
			// The last id is now b2, so a stale null expected id throws DBConcurrencyException.
			await Assert.ThrowsAsync<DBConcurrencyException>(() => _local.PrepareAndGetPrivateChangesAsync("d1", null, 2, default));
		}

		[Fact]
		public async Task DeleteTimeline_RemovesIt()
		{
			await _local.CreateTimelineReplicaAsync("k1", "Work", Schema, "env1", default);

			await _local.DeleteTimelineAsync("k1", "no longer shared", default);

			Assert.Null(await _local.GetTimelineStateAsync("k1", default));
			// A second delete finds no timeline and throws TimelineNotFoundException.
			await Assert.ThrowsAsync<TimelineNotFoundException>(() => _local.DeleteTimelineAsync("k1", "again", default));
		}

		[Fact]
		public async Task Writes_WaitForTheirTimelinesLock_AndFailPastTheTimeout()
		{
			await _local.CreateTimelineReplicaAsync("k1", "Work", Schema, "env1", default);
			var held = await _locks.LockTimelineForUpdateAsync("k1", TimeSpan.FromSeconds(1), default);

			// The delete is not awaited, because it must wait for k1's lock held above.
			var delete = _local.DeleteTimelineAsync("k1", "test", default);
			// A write to k2 completes while k1 is held, which shows locks are per key.
			await _local.CreateTimelineReplicaAsync("k2", "Home", Schema, "env1", default);
			Assert.False(delete.IsCompleted);
			// Releasing k1's lock lets the pending delete finish.
			held.Dispose();
			await delete;
			Assert.Null(await _local.GetTimelineStateAsync("k1", default));

			// While k2's lock is held and never released, the delete gives up with
			// TimeoutException.
			using (await _locks.LockTimelineForUpdateAsync("k2", TimeSpan.FromSeconds(1), default))
				await Assert.ThrowsAsync<TimeoutException>(() => _local.DeleteTimelineAsync("k2", "test", default));
		}
	}
}
