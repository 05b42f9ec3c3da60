/*
 * Tests WebRemoteTimelineSynchronizationDatabase over HTTP against the server from StandIn, with a
 * fresh key for each test instance. The tests cover creating and replacing a master, state
 * lookups, the server's own timeline, paging changes with their values intact, the unsupported
 * unlock, and raw client calls for home and delete.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ManicTime.Client;
using ManicTime.Client.ServerCommunication;
using ManicTime.Client.ServerCommunication.V3;
using ManicTime.Storage;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Xunit;
using static Tests.LocalTimelineSynchronizationDatabaseTests;

namespace Tests
{
	public class WebRemoteTimelineSynchronizationDatabaseTests
	{
		private readonly string _key = Guid.NewGuid().ToString("N");

		[Fact]
		public async Task CreateTimelineMaster_PublishesIt_AndReplacesItOnlyWhenAsked()
		{
			var remote = await StandIn.CreateRemoteAsync();

			var state = await remote.CreateTimelineMasterAsync(_key, "Work", Schema, false, default);
			// The environment id comes from the device headers the client sends, not from the
			// server's own id.
			Assert.Equal(("Work", "Activity", new DeviceInfoReader().GetDeviceInfo().EnvironmentId), (state.TimelineName, state.SchemaType.Name, state.EnvironmentId));
			await remote.AddPublicChangesAsync(_key, Schema, null, Changes("a1"), "lock", default);

			// Once the master has changes, creating it again without replace fails with
			// HttpRequestException. Passing true replaces it with an empty one.
			await Assert.ThrowsAsync<HttpRequestException>(() => remote.CreateTimelineMasterAsync(_key, "Work", Schema, false, default));
			Assert.Null((await remote.CreateTimelineMasterAsync(_key, "Work", Schema, true, default)).LastPublicChangeId);
		}

		[Fact]
		public async Task GetTimelineState_IsNullForAKeyTheServerDoesNotKnow()
		{
			var remote = await StandIn.CreateRemoteAsync();
			await remote.CreateTimelineMasterAsync(_key, "Work", Schema, false, default);

			Assert.Equal(_key, (await remote.GetTimelineStateAsync(_key, default)).TimelineKey);
			Assert.Null(await remote.GetTimelineStateAsync("unknown", default));
		}

		[Fact]
		public async Task GetServerTimelineState_IsEmptyUntilTheServersTimelineIsPublished()
		{
			var remote = await StandIn.CreateRemoteAsync();
			var serverSchema = StorageServerChangeLogSchemaType.TimelineStorageServer;

			var empty = await remote.GetServerTimelineStateAsync(serverSchema.Name, default);
			await remote.CreateTimelineMasterAsync(_key, "Server", serverSchema, false, default);
			var published = await remote.GetServerTimelineStateAsync(serverSchema.Name, default);

			// Before a server-schema timeline exists, the state has a null key but already carries
			// the server's environment id and a MinValue last id.
			Assert.Equal((null, StandIn.EnvironmentId, true), (empty.TimelineKey, empty.EnvironmentId, empty.LastPublicChangeId.IsMinValue));
			Assert.Equal((_key, StandIn.EnvironmentId), (published.TimelineKey, published.EnvironmentId));
		}

		[Fact]
		public async Task AddAndGetNewPublicChanges_PageThroughTheLog_WithValuesAsTheyWereSent()
		{
			var remote = await StandIn.CreateRemoteAsync();
			await remote.CreateTimelineMasterAsync(_key, "Work", Schema, false, default);
			// A long, a double and a DateTimeOffset with a +2 hour offset check that value types
			// survive the round trip. The offset is checked on its own below.
			var values = new Dictionary<string, object> { { "Name", "Editor" }, { "Count", 3L }, { "Rate", 0.5 }, { "Start", new DateTimeOffset(2026, 12, 13, 9, 30, 0, TimeSpan.FromHours(2)) } };
			var sent = new[] { new Change(RandomSequence.Parse("c1"), values), Changes("c2")[0] };

			var state = await remote.AddPublicChangesAsync(_key, Schema, null, sent, "lock", default);
			var first = await remote.GetNewPublicChangesAsync(_key, RandomSequence.MinValue, 1, default);
			// Each page's NextId is the start for the next page.
			var second = await remote.GetNewPublicChangesAsync(_key, first.NextId, 1, default);

			Assert.Equal(RandomSequence.Parse("c2"), state.LastPublicChangeId);
			// The first page has a null StartId and ends at c1. The second page then starts at c1
			// and returns only c2.
			Assert.Equal((null, RandomSequence.Parse("c1")), (first.StartId, first.NextId));
			Assert.Equal(values, first.Changes[0].Values);
			Assert.Equal(TimeSpan.FromHours(2), ((DateTimeOffset)first.Changes[0].Values["Start"]).Offset);
			Assert.Equal(RandomSequence.Parse("c1"), second.StartId);
			Assert.Equal(new[] { "c2" }, Ids(second.Changes));
			// The log ends at c2, so naming c1 as the expected last id is rejected with
			// HttpRequestException.
			await Assert.ThrowsAsync<HttpRequestException>(() => remote.AddPublicChangesAsync(_key, Schema, RandomSequence.Parse("c1"), Changes("c3"), "lock", default));
		}

		[Fact]
		public async Task UnlockPublicIfLocked_IsNotSupported()
		{
			var remote = await StandIn.CreateRemoteAsync();
			// The call is wrapped in an Action without awaiting it. Assert.Throws passes only
			// because the call throws before any task is returned.
			Action unlock = () => remote.UnlockPublicIfLockedAsync(_key, "lock", default);

			Assert.Throws<NotSupportedException>(unlock);
		}

		[Fact]
		public async Task Client_GetsHomeAndDeletesTimelines_AndRaisesNotFoundForUnknownKeys()
		{
			var remote = await StandIn.CreateRemoteAsync();
			await remote.CreateTimelineMasterAsync(_key, "Work", Schema, false, default);
			var factory = new ServerHttpClientFactoryV3();

			// SendRequestAsync builds the client from the URL with no extra headers. The result
			// carries both the response value and the server's environment id.
			var home = await ServerHttpClientSender.SendRequestAsync(c => factory.Create(c).GetHomeAsync(default), await StandIn.UrlAsync(), null, new KeyValuePair<string, string>[0]);
			await ServerHttpClientSender.SendRequestAsync(c => factory.Create(c).DeleteTimelineAsync(_key, default), await StandIn.UrlAsync(), null, new KeyValuePair<string, string>[0]);

			Assert.Equal((StandIn.EnvironmentId, StandIn.EnvironmentId), (home.Value.HomeEnvironment.EnvironmentId, home.ServerEnvironmentId));
			// After a delete through the raw client, a state lookup gives null, but reading
			// changes raises RemoteTimelineNotFoundException.
			Assert.Null(await remote.GetTimelineStateAsync(_key, default));
			await Assert.ThrowsAsync<RemoteTimelineNotFoundException>(() => remote.GetNewPublicChangesAsync(_key, RandomSequence.MinValue, 1, default));
		}
	}
}
