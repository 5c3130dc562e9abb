// Stands in for the Xlink IoT cloud: starts the REST stand-in (from `dotnet run` or in-process from tests).
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace XlinkCloud
{
    public class CloudOptions
    {
        public string CompanyId { get; set; }
        public string MowerProductId { get; set; }
        public string BleProductId { get; set; }
        public string ProductSecretKey { get; set; }
        public string AppIdAndroid { get; set; }
        public string AppIdiOS { get; set; }
        public string LatestAppVersion { get; set; }
        public int TokenLifetimeSeconds { get; set; } = 7200;
        public string MowersFile { get; set; } = "Mower/mowers.json";
        public string FirmwareUrl { get; set; }
    }

    public sealed class CloudHost : IAsyncDisposable
    {
        private readonly WebApplication _app;

        internal CloudHost(WebApplication app, CloudState state)
        {
            _app = app;
            State = state;
        }

        public CloudState State { get; }

        public string Url => _app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
            .Features.Get<IServerAddressesFeature>().Addresses.First();

        public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }
    }

    public static class CloudServer
    {
        public static async Task<CloudHost> StartAsync(string url, Action<CloudOptions> configure = null, string[] args = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? new string[0],
                ContentRootPath = AppContext.BaseDirectory,
                ApplicationName = typeof(CloudServer).Assembly.GetName().Name
            });
            builder.Services.Configure<JsonOptions>(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            });
            var options = builder.Configuration.GetSection("XlinkCloud").Get<CloudOptions>() ?? new CloudOptions();
            configure?.Invoke(options);
            // the firmware is served over HTTPS too, with the development certificate (see make-cert)
            builder.WebHost.UseUrls(url ?? builder.Configuration["Urls"], options.FirmwareUrl);
            var state = new CloudState(options, AppContext.BaseDirectory);
            var app = builder.Build();
            var gate = new SemaphoreSlim(1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next();
                }
                catch (JsonException e)
                {
                    await Error(4001001, e.Message).ExecuteAsync(context);
                }
                catch (Exception e)
                {
                    await Error(5031001, e.Message).ExecuteAsync(context);
                }
                finally
                {
                    gate.Release();
                }
            });
            var api = app.MapGroup("").AddEndpointFilter(async (context, next) =>
            {
                var user = state.UserByToken(context.HttpContext.Request.Headers["Access-Token"]);
                if (user == null)
                {
                    return Error(4031022, "access token invalid or expired");
                }
                context.HttpContext.Items["user"] = user;
                return await next(context);
            });
            UserRoutes.Map(app, api, state);
            DeviceRoutes.Map(app, api, state);
            app.MapFallback(() => Error(4041001, "url not found"));
            await app.StartAsync();
            return new CloudHost(app, state);
        }

        public static async Task Main(string[] args)
        {
            await using var host = await StartAsync(null, null, args);
            Console.WriteLine("Xlink cloud stand-in listening on " + host.Url);
            await host.WaitForShutdownAsync();
        }

        internal static IResult Error(int code, string msg) =>
            Results.Json(new { error = new { code, msg } }, statusCode: code / 10000);

        internal static CloudUser User(HttpContext context) => (CloudUser)context.Items["user"];

        internal static string Str(JsonNode node, string key) => node?[key]?.ToString();

        internal static string Base(HttpRequest request) => request.Scheme + "://" + request.Host;

        internal static async Task<JsonNode> Body(HttpRequest request)
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            var node = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text);
            return node is JsonValue value && value.TryGetValue(out string inner) ? JsonNode.Parse(inner) : node;
        }
    }
}
