/*
 * Declares the version 3 server HTTP calls: home, timeline list, single timeline, delete, publish,
 * read changes and send changes. Each returns a ServerHttpResponse, typed by resource where a body
 * comes back.
 */
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.ServerCommunication.V3.Resources;

namespace ManicTime.Client.ServerCommunication.V3
{
	public interface IServerHttpClientV3
	{
		Task<ServerHttpResponse<V3HomeResource>> GetHomeAsync(CancellationToken cancellationToken);
		Task<ServerHttpResponse<V3TimelinesResource>> GetTimelinesAsync(CancellationToken cancellationToken);
		Task<ServerHttpResponse<V3TimelineResource>> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken);
		Task<ServerHttpResponse> DeleteTimelineAsync(string timelineKey, CancellationToken cancellationToken);
		/// <summary>
		/// The web remote database passes its overwriteIfExists flag as republish.
		/// </summary>
		Task<ServerHttpResponse<V3TimelineResource>> PublishTimeline(string timelineKey, string name, V3TimelineSchemaResource schema, bool republish, CancellationToken cancellationToken);
		/// <summary>
		/// The web remote database passes null for afterChangeId when reading from the minimum
		/// change id.
		/// </summary>
		Task<ServerHttpResponse<V3TimelineResource>> GetChangesAsync(string timelineKey, string afterChangeId, int? maxChangeCount, CancellationToken cancellationToken);

		Task<ServerHttpResponse<V3TimelineResource>> SendChangesAsync(string timelineKey, V3ChangesPostRequestResource changes, CancellationToken cancellationToken);
	}
}
