/*
 * Implements the remote synchronization database over the version 3 server HTTP API. Every
 * operation passes a lambda, the server URL, the credentials and the default headers to
 * ServerHttpClientSender.SendRequestAsync. The lambda wraps the supplied HTTP client in a V3
 * client from the factory and makes one call. Timeline resources are mapped to
 * TimelineSynchronizationState by one private mapper, and change listings become
 * TimelineSynchroniationChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.ServerCommunication;
using ManicTime.Client.ServerCommunication.V3;
using ManicTime.Client.ServerCommunication.V3.Resources;
using ManicTime.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace ManicTime.Client.Synchronization
{
	public class WebRemoteTimelineSynchronizationDatabase : IRemoteTimelineSynchronizationDatabase
	{
		/// <summary>
		/// Connection settings are fixed at construction and passed unchanged to every request.
		/// </summary>
		private readonly ServerHttpClientFactoryV3 _serverHttpClientFactory;
		private readonly string _serverUrl;
		private readonly System.Net.ICredentials _credentials;
		private readonly KeyValuePair<string, string>[] _defaultRequestHeaders;

		public WebRemoteTimelineSynchronizationDatabase(ServerHttpClientFactoryV3 serverHttpClientFactory, string serverUrl, System.Net.ICredentials credentials, KeyValuePair<string, string>[] defaultRequestHeaders)
		{
			_serverHttpClientFactory = serverHttpClientFactory;
			_serverUrl = serverUrl;
			_credentials = credentials;
			_defaultRequestHeaders = defaultRequestHeaders;
		}

		public async Task<TimelineSynchronizationState> CreateTimelineMasterAsync(string timelineKey, string name, ChangeLogSchemaType schemaType, bool overwriteIfExists, CancellationToken cancellationToken)
		{
			// Publishes the timeline with the schema type's name and version, using
			// overwriteIfExists as the republish flag, and maps the returned resource into the new
			// state.
			var timeline = await ServerHttpClientSender.SendRequestAsync(serverHttpClient => _serverHttpClientFactory.Create(serverHttpClient)
				.PublishTimeline(timelineKey, name, new V3TimelineSchemaResource
				{
					Name = schemaType.GetSchemaName(),
					Version = schemaType.GetSchemaVersion(),
				}, overwriteIfExists, cancellationToken), _serverUrl, _credentials, _defaultRequestHeaders).ConfigureAwait(false);
			return CreateTimelineSynchronizationState(timeline.Value);
		}

		public async Task<TimelineSynchronizationState> GetTimelineStateAsync(string timelineKey, CancellationToken cancellationToken)
		{
			// A missing timeline arrives as RemoteTimelineNotFoundException and is reported as a
			// null state; other exceptions propagate.
			try
			{
				var timeline = await ServerHttpClientSender.SendRequestAsync(serverHttpClient => _serverHttpClientFactory.Create(serverHttpClient)
					.GetTimelineAsync(timelineKey, cancellationToken), _serverUrl, _credentials, _defaultRequestHeaders).ConfigureAwait(false);
				return CreateTimelineSynchronizationState(timeline.Value);
			}
			catch (RemoteTimelineNotFoundException)
			{
				return null;
			}
		}

		public async Task<TimelineSynchronizationState> GetServerTimelineStateAsync(string schemaName, CancellationToken cancellationToken)
		{
			var timelines = await ServerHttpClientSender.SendRequestAsync(serverHttpClient => _serverHttpClientFactory.Create(serverHttpClient)
				.GetTimelinesAsync(cancellationToken), _serverUrl, _credentials, _defaultRequestHeaders).ConfigureAwait(false);
			// Takes the first timeline whose home environment is the server's own environment and
			// whose schema has the requested name; timelines from other environments are skipped
			// even when their schema matches.
			var timeline = timelines.Value.Timelines
				.FirstOrDefault(t => t.HomeEnvironment.EnvironmentId == timelines.ServerEnvironmentId && t.Schema.Name == schemaName);
			return timeline == null ? // create new home state and send server to create timeline storage
				new TimelineSynchronizationState(
					timelineKey: null, name: null, environmentId: timelines.Value.HomeEnvironment.EnvironmentId,
					schemaType: StorageServerChangeLogSchemaType.TimelineStorageServer, lastChangeId: RandomSequence.MinValue,
					isPublicLocked: false, lastGarbageCollectedChangeId: RandomSequence.MinValue, isEmpty: true)
				: CreateTimelineSynchronizationState(timeline);
		}

		public async Task<TimelineSynchroniationChanges> GetNewPublicChangesAsync(string timelineKey, RandomSequence afterChangeId, int maxChangeCount, CancellationToken cancellationToken)
		{
			// The minimum change id is sent as a null afterChangeId, so a read from the very start
			// carries no after id.
			var timeline = await ServerHttpClientSender.SendRequestAsync(serverHttpClient => _serverHttpClientFactory.Create(serverHttpClient)
				.GetChangesAsync(timelineKey: timelineKey, afterChangeId: afterChangeId.IsMinValue ? null : afterChangeId.ToString(),
					maxChangeCount: maxChangeCount, cancellationToken: cancellationToken), _serverUrl, _credentials, _defaultRequestHeaders).ConfigureAwait(false);
			// The start id is parsed from the request URI's query, taking everything after its
			// first '=', since the split yields at most two parts. The next id and the changes
			// come from the response body.
			return new TimelineSynchroniationChanges(
				startId: RandomSequence.Parse(timeline.ServerResponse.Request.Uri.Query.Split(new[] { '=' }, 2).Last()),
				nextId: RandomSequence.Parse(timeline.Value.Changes.Next),
				changes: timeline.Value.Changes.Items.Select(c => c.CreateChange()).ToArray());
		}

		public async Task<TimelineSynchronizationState> AddPublicChangesAsync(string timelineKey, ChangeLogSchemaType schemaType, RandomSequence expectedLastChangeId, Change[] changes, string publicChangeLogLockKey, CancellationToken cancellationToken)
		{
			// Posts the changes together with the expected last change id, the lock key and the
			// schema name and version, then maps the timeline the server returns.
			var timeline = await ServerHttpClientSender.SendRequestAsync(serverHttpClient => _serverHttpClientFactory.Create(serverHttpClient)
				.SendChangesAsync(timelineKey, new V3ChangesPostRequestResource(timelineKey, changes: changes.Select(c => new V3ChangeResource(c)).ToArray(),
					expectedLastChangeId: expectedLastChangeId, lockKey: publicChangeLogLockKey, type: schemaType.GetSchemaName(), version: schemaType.GetSchemaVersion())
				, cancellationToken), _serverUrl, _credentials, _defaultRequestHeaders).ConfigureAwait(false);
			return CreateTimelineSynchronizationState(timeline.Value);
		}

		/// <summary>
		/// Always throws, so a public lock cannot be released through this class.
		/// </summary>
		public Task UnlockPublicIfLockedAsync(string timelineKey, string lockKey, CancellationToken cancellationToken)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Key, name, home environment, schema type and both change ids come from the resource,
		/// while isPublicLocked is always false and isEmpty always true.
		/// </summary>
		private static TimelineSynchronizationState CreateTimelineSynchronizationState(V3TimelineResource timeline)
		{
			return new TimelineSynchronizationState(
				timelineKey: timeline.TimelineKey,
				name: timeline.Name,
				environmentId: timeline.HomeEnvironment.EnvironmentId,
				schemaType: timeline.Schema.CreateSchemaType(),
				lastChangeId: RandomSequence.Parse(timeline.LastChangeId),
				isPublicLocked: false,
				lastGarbageCollectedChangeId: RandomSequence.Parse(timeline.LastGarbageCollectedChangeId),
				isEmpty: true);
		}
	}
}
