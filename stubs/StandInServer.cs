// Stand-in for the timeline server's v3 HTTP API, which cannot be had here. It serves the routes
// that ServerHttpClientV3 calls, keeps the masters in memory in the project's own TimelineService,
// and listens only on 127.0.0.1.
// Usage: dotnet run --project stubs -- <port> <server environment id>
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ManicTime.Client.ServerCommunication;
using ManicTime.Client.ServerCommunication.V3.Resources;
using ManicTime.Storage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;

public static class StandInServer
{
	public static async Task Main(string[] args)
	{
		var app = await StartAsync(int.Parse(args[0]), args[1]);
		await app.WaitForShutdownAsync();
	}

	public static async Task<WebApplication> StartAsync(int port, string environmentId)
	{
		var builder = WebApplication.CreateSlimBuilder();
		builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		var app = builder.Build();
		var timelines = new TimelineService();
		var server = new V3EnvironmentResource { EnvironmentId = environmentId };

		app.Use(async (context, next) =>
		{
			context.Response.Headers["Server-Environment-Id"] = environmentId;
			try
			{
				await next();
			}
			catch (TimelineNotFoundException)
			{
				context.Response.StatusCode = StatusCodes.Status404NotFound;
			}
			catch (DBConcurrencyException)
			{
				context.Response.StatusCode = StatusCodes.Status409Conflict;
			}
		});

		app.MapGet("/home", () => Json(new V3HomeResource { HomeEnvironment = server }));
		app.MapGet("/timelines", () => Json(new V3TimelinesResource { HomeEnvironment = server, Timelines = timelines.Timelines.Select(Resource).ToArray() }));
		app.MapGet("/timelines/{key}", async (string key) =>
			Json(Resource(await timelines.GetTimelineAsync(key, default) ?? throw new TimelineNotFoundException(key))));
		app.MapDelete("/timelines/{key}", async (string key) =>
		{
			await timelines.DeleteTimelineAsync(key, null, default);
			return Results.NoContent();
		});

		// A master's home is the publishing device's environment, from its request headers; one
		// with the TimelineStorageServer schema is homed at this server.
		app.MapPost("/timelines", async (HttpRequest request, bool republish) =>
		{
			var published = await ReadAsync<V3TimelineResource>(request);
			if (await timelines.GetTimelineAsync(published.TimelineKey, default) != null)
			{
				if (!republish)
					return Results.Conflict();
				await timelines.DeleteTimelineAsync(published.TimelineKey, null, default);
			}
			var home = published.Schema.Name == StorageServerChangeLogSchemaType.TimelineStorageServer.Name
				? environmentId
				: request.Headers.First(h => h.Key.EndsWith("-Env-EnvironmentId")).Value.ToString();
			var timeline = await timelines.CreateTimelineReplicaAsync(new CreateTimeline(published.TimelineKey, home, published.Name, null,
				new ChangeLogSchema(published.Schema.CreateSchemaType())), default);
			return Json(Resource(timeline));
		});

		// afterChangeId is the query's only parameter; the count comes in the Max-Change-Count header.
		app.MapGet("/timelines/{key}/changes", async (HttpRequest request, string key, string afterChangeId) =>
		{
			var maxChangeCount = request.Headers["Max-Change-Count"].ToString();
			var changes = await timelines.GetNewPublicChangesAsync(key, RandomSequence.Parse(afterChangeId) ?? RandomSequence.MinValue,
				maxChangeCount == "" ? int.MaxValue : int.Parse(maxChangeCount), default);
			var timeline = Resource(changes.Timeline);
			timeline.Changes = new V3ChangesResource
			{
				Next = (changes.Changes.LastOrDefault()?.Id ?? RandomSequence.Parse(afterChangeId))?.ToString(),
				Items = changes.Changes.Select(c => new V3ChangeResource(c)).ToArray(),
			};
			return Json(timeline);
		});

		app.MapPost("/timelines/{key}/changes", async (HttpRequest request, string key) =>
		{
			var posted = await ReadAsync<V3ChangesPostRequestResource>(request);
			return Json(Resource(await timelines.AddPublicChangesAsync(key, RandomSequence.Parse(posted.ExpectedLastChangeId),
				posted.Changes.Select(c => c.CreateChange()).ToArray(), default)));
		});

		await app.StartAsync();
		return app;
	}

	private static V3TimelineResource Resource(Timeline timeline)
	{
		return new V3TimelineResource
		{
			TimelineKey = timeline.TimelineKey,
			Name = timeline.Name,
			HomeEnvironment = new V3EnvironmentResource { EnvironmentId = timeline.EnvironmentId },
			Schema = new V3TimelineSchemaResource { Name = timeline.Schema.Type.Name, Version = timeline.Schema.Type.Version },
			LastChangeId = timeline.PublicChangeLog.CommitedRange?.To.ToString(),
			LastGarbageCollectedChangeId = timeline.PublicChangeLog.LastGarbageCollectedChangeId?.ToString(),
		};
	}

	private static async Task<T> ReadAsync<T>(HttpRequest request)
	{
		using var reader = new StreamReader(request.Body);
		return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync(), ServerHttpClientV3Settings.SerializerSettings);
	}

	private static IResult Json(object value)
	{
		return Results.Text(JsonConvert.SerializeObject(value, ServerHttpClientV3Settings.SerializerSettings), ServerHttpClientV3Settings.ContentType);
	}
}
