// Pushes this device's timeline to the server at the URL given on the command line, then pulls it
// into a replica. Usage: dotnet run --project example -- http://127.0.0.1:5080/
using System;
using System.Collections.Generic;
using System.Linq;
using ManicTime.Client;
using ManicTime.Client.ServerCommunication.V3;
using ManicTime.Client.Storage.Synchronization;
using ManicTime.Client.Synchronization;
using ManicTime.Storage;
using Oblatix.ManicTime.Shared.DeviceInformation;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

var deviceInfoReader = new DeviceInfoReader();
var timelineService = new TimelineService();
var local = new LocalTimelineSynchronizationDatabase(timelineService, new TimelineLockService(), deviceInfoReader);
// args[0] is the server URL and must be given; without it, this line throws
// IndexOutOfRangeException.
var remote = new WebRemoteTimelineSynchronizationDatabase(new ServerHttpClientFactoryV3(), args[0], null,
	new ServerHttpHeaders(deviceInfoReader).Enumerate().ToArray());
// PublicSchemas holds one schema, Activity 1.0; the handler's settings pick device timelines by
// that schema name.
var schema = TimelineSchemas.PublicSchemas[0];
var handler = new DeviceTimelineSynchronizationStateHandler(timelineService, deviceInfoReader, new SettingsServerTimeline(schema.Type.Name));

// A new 32-hex-digit key on each run, so a run does not reuse an earlier timeline's key.
var key = Guid.NewGuid().ToString("N");
await timelineService.CreateDeviceTimelineAsync(new CreateTimeline(key, deviceInfoReader.GetDeviceInfo().EnvironmentId, "This device", null, schema), default);
// Three private changes with random hexadecimal ids, each holding an application name and the
// current time.
await timelineService.AddPrivateChangesAsync(key, Enumerable.Range(1, 3).Select(i => new Change(RandomSequence.Parse(Random.Shared.NextInt64().ToString("x")),
	new Dictionary<string, object> { { "Application", "Editor " + i }, { "Start", DateTimeOffset.Now } })).ToArray(), default);

var states = await handler.InitializeStatesAsync(local, remote, default);
Print("local", states.Local);
Print("master", states.Remote);

// Takes up to 100 private changes, with the local last public change id as the expected one.
var changes = await local.PrepareAndGetPrivateChangesAsync(key, states.Local.LastPublicChangeId, 100, default);
// The master gets the batch first. The same batch is then committed to the local log, and both
// writes are checked against the last public change ids read above.
Print("master after the push", await remote.AddPublicChangesAsync(key, states.Remote.SchemaType, states.Remote.LastPublicChangeId, changes, "example", default));
Print("local after the push", await local.AddPublicChangesAsync(key, states.Local.LastPublicChangeId, changes, default));

var replica = new LocalTimelineSynchronizationDatabase(new TimelineService(), new TimelineLockService(), deviceInfoReader);
await replica.CreateTimelineReplicaAsync(key, states.Remote.TimelineName, states.Remote.SchemaType, states.Remote.EnvironmentId, default);
// MinValue asks for the master's public changes from the start, at most 100 of them.
var pulled = await remote.GetNewPublicChangesAsync(key, RandomSequence.MinValue, 100, default);
// null is passed as the expected last public change id of the newly created replica.
Print($"replica after pulling {pulled.Changes.Length} changes", await replica.AddPublicChangesAsync(key, null, pulled.Changes, default));

static void Print(string what, TimelineSynchronizationState state)
{
	Console.WriteLine($"{what}: {state.TimelineKey} '{state.TimelineName}', last public change {state.LastPublicChangeId?.ToString() ?? "none"}, public log locked: {state.IsPublicLocked}");
}
