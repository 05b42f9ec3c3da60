using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ManicTime.Client.ServerCommunication.V3.Resources;
using Newtonsoft.Json;

namespace ManicTime.Client.ServerCommunication.V3
{
	/// <summary>
	/// Sends over the HttpClient that it is given, whose base address is the server's URL. The
	/// server answers every request with its own environment id in the Server-Environment-Id header.
	/// </summary>
	public class ServerHttpClientV3 : IServerHttpClientV3
	{
		/// <summary>
		/// Not disposed by this class; whoever created it owns it.
		/// </summary>
		private readonly HttpClient _httpClient;

		public ServerHttpClientV3(HttpClient httpClient)
		{
			_httpClient = httpClient;
		}

		public Task<ServerHttpResponse<V3HomeResource>> GetHomeAsync(CancellationToken cancellationToken)
		{
			// No timeline key is passed, so a 404 here surfaces as HttpRequestException rather
			// than RemoteTimelineNotFoundException.
			return SendAsync<V3HomeResource>(CreateRequest(HttpMethod.Get, "home"), null, cancellationToken);
		}

		public Task<ServerHttpResponse<V3TimelinesResource>> GetTimelinesAsync(CancellationToken cancellationToken)
		{
			return SendAsync<V3TimelinesResource>(CreateRequest(HttpMethod.Get, "timelines"), null, cancellationToken);
		}

		public Task<ServerHttpResponse<V3TimelineResource>> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken)
		{
			return SendAsync<V3TimelineResource>(CreateRequest(HttpMethod.Get, TimelineUri(timelineKey)), timelineKey, cancellationToken);
		}

		public async Task<ServerHttpResponse> DeleteTimelineAsync(string timelineKey, CancellationToken cancellationToken)
		{
			// Deserializes the body as object only to reuse SendAsync, and returns just the
			// untyped base response.
			return await SendAsync<object>(CreateRequest(HttpMethod.Delete, TimelineUri(timelineKey)), timelineKey, cancellationToken).ConfigureAwait(false);
		}

		public Task<ServerHttpResponse<V3TimelineResource>> PublishTimeline(string timelineKey, string name, V3TimelineSchemaResource schema, bool republish, CancellationToken cancellationToken)
		{
			var timeline = new V3TimelineResource { TimelineKey = timelineKey, Name = name, Schema = schema };
			// A bool prints as "True" or "False", so republish true sends
			// "timelines?republish=True".
			return SendAsync<V3TimelineResource>(CreateRequest(HttpMethod.Post, "timelines?republish=" + republish, timeline), null, cancellationToken);
		}

		/// <summary>
		/// afterChangeId is the query's only parameter; maxChangeCount goes in the Max-Change-Count
		/// header.
		/// </summary>
		public Task<ServerHttpResponse<V3TimelineResource>> GetChangesAsync(string timelineKey, string afterChangeId, int? maxChangeCount, CancellationToken cancellationToken)
		{
			// A null afterChangeId sends no query at all. An id such as "1f" gives
			// "?afterChangeId=1f".
			var query = afterChangeId == null ? "" : "?afterChangeId=" + Uri.EscapeDataString(afterChangeId);
			var request = CreateRequest(HttpMethod.Get, TimelineUri(timelineKey) + "/changes" + query);
			if (maxChangeCount != null)
				request.Headers.Add("Max-Change-Count", maxChangeCount.ToString());
			return SendAsync<V3TimelineResource>(request, timelineKey, cancellationToken);
		}

		public Task<ServerHttpResponse<V3TimelineResource>> SendChangesAsync(string timelineKey, V3ChangesPostRequestResource changes, CancellationToken cancellationToken)
		{
			return SendAsync<V3TimelineResource>(CreateRequest(HttpMethod.Post, TimelineUri(timelineKey) + "/changes", changes), timelineKey, cancellationToken);
		}

		private static string TimelineUri(string timelineKey)
		{
			// Escaping keeps the key in one path segment: key "a b" gives "timelines/a%20b".
			return "timelines/" + Uri.EscapeDataString(timelineKey);
		}

		private static HttpRequestMessage CreateRequest(HttpMethod method, string uri, object content = null)
		{
			var request = new HttpRequestMessage(method, uri);
			request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(ServerHttpClientV3Settings.ContentType));
			// A body is serialized only when content is given, so GET and DELETE requests send
			// none.
			if (content != null)
				request.Content = new StringContent(JsonConvert.SerializeObject(content, ServerHttpClientV3Settings.SerializerSettings),
					Encoding.UTF8, ServerHttpClientV3Settings.ContentType);
			return request;
		}

		/// <summary>
		/// A request about a timeline that the server does not know gives RemoteTimelineNotFoundException.
		/// </summary>
		private async Task<ServerHttpResponse<T>> SendAsync<T>(HttpRequestMessage request, string timelineKey, CancellationToken cancellationToken)
		{
			// The response is disposed on return, after its body has been read.
			using (var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
			{
				// Checked before EnsureSuccessStatusCode so that a missing timeline gets its own
				// exception instead of HttpRequestException.
				if (response.StatusCode == HttpStatusCode.NotFound && timelineKey != null)
					throw new RemoteTimelineNotFoundException(timelineKey);
				response.EnsureSuccessStatusCode();
				var json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
				// GetValues throws InvalidOperationException when the Server-Environment-Id header
				// is absent, and only its first value is kept.
				return new ServerHttpResponse<T>(JsonConvert.DeserializeObject<T>(json, ServerHttpClientV3Settings.SerializerSettings),
					response.Headers.GetValues("Server-Environment-Id").First(),
					new ServerResponse(new ServerRequest(request.RequestUri)));
			}
		}
	}
}
