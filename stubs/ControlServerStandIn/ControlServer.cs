// Stand-in for the control server that commands the room's devices (not in this repository, not rebuilt). It
// announces itself over SSDP (stubs/Rssdp); answers the Monitor's REST calls (api/Account/login; api/Equipments,
// api/Applications and api/RoomPlayerScenes with the bearer token it issued; api/Notifications, which other servers'
// Monitors call too, without one); serves the application zips and the updates folder; and hosts the hub
// "/hubs/monitor", which sends the {Type, Data} commands posted to api/Commands/{machineName} through "Query" and logs
// the status messages and notifications it receives. DELETE api/Commands/{machineName} drops that machine's hub
// connections. A launched Unity stand-in gets its token from api/token and keeps the "/query" WebSocket open.
// Start: `dotnet run --project stubs/ControlServerStandIn --urls http://127.0.0.1:5090` (settings in appsettings.json).
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Net.WebSockets;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.FileProviders;
using Rssdp;
using Rssdp.Infrastructure;

namespace ControlServerStandIn;

public static class ControlServer
{
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSignalR();
        builder.Services.AddSingleton<ControlState>();
        builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();
        var settings = app.Configuration.GetSection("ControlServer");
        var state = app.Services.GetRequiredService<ControlState>();
        string Folder(string key) => Path.GetFullPath(settings[key] ?? key, app.Environment.ContentRootPath);

        app.UseWebSockets();
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path;
            var token = context.Request.Query["access_token"].FirstOrDefault() ?? context.Request.Headers.Authorization.ToString().Replace("Bearer ", "");
            if (((path.StartsWithSegments("/api") && !path.StartsWithSegments("/api/Account") && !path.StartsWithSegments("/api/token")
                    && !path.StartsWithSegments("/api/Commands") && !path.StartsWithSegments("/api/Notifications")) || path.StartsWithSegments("/hubs") || path.StartsWithSegments("/query"))
                && !state.Tokens.ContainsKey(token))
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }

            context.Items["MachineName"] = state.Tokens.GetValueOrDefault(token);
            await next();
        });

        app.MapGet("description.xml", () => Results.Content(state.Description, "text/xml"));
        app.MapPost("api/Account/login", (Login login) => Results.Json(state.Issue(login.MachineName)));
        app.MapPost("api/token", (Login login) => Results.Json(state.Issue(login.MachineName)));
        app.MapGet("api/Equipments/{machineName}", (string machineName) =>
            settings.GetSection("Equipments")[machineName] is { } enabled ? Results.Ok(new { IsEnabled = bool.Parse(enabled) }) : Results.NotFound());
        app.MapPost("api/Notifications", async (HttpContext context) =>
            state.Receive(context.Items["MachineName"] as string, await new StreamReader(context.Request.Body).ReadToEndAsync()));
        app.MapGet("api/Applications/{identifier}", (string identifier, HttpRequest request) =>
        {
            var directory = new DirectoryInfo(Path.Combine(Folder("ApplicationsPath"), identifier));
            return directory.Exists
                ? Results.Ok(new
                {
                    Metadata = JsonDocument.Parse(File.ReadAllText(Path.Combine(directory.FullName, "metadata.json"))).RootElement,
                    FilePath = $"{request.Scheme}://{request.Host}/files/applications/{identifier}.zip",
                    Timestamp = (ulong)directory.GetFiles("*", SearchOption.AllDirectories).Max(file => file.LastWriteTimeUtc.Ticks)
                })
                : Results.NotFound();
        });
        app.MapGet("files/applications/{identifier}.zip", (string identifier) => Zip(Path.Combine(Folder("ApplicationsPath"), identifier)));
        app.MapGet("api/RoomPlayerScenes/nativeAssemblies", () => Zip(Folder("NativeAssembliesPath")));
        app.MapPost("api/Commands/{machineName}", async (string machineName, HttpRequest request, IHubContext<MonitorHub> hub) =>
        {
            var connections = state.ConnectionsOf(machineName).Select(c => c.ConnectionId).ToArray();
            await hub.Clients.Clients(connections).SendAsync("Query", await new StreamReader(request.Body).ReadToEndAsync());
            return connections.Length > 0 ? Results.Ok() : Results.NotFound();
        });
        app.MapDelete("api/Commands/{machineName}", (string machineName) =>
        {
            foreach (var connection in state.ConnectionsOf(machineName))
            {
                connection.Abort();
            }
        });
        app.MapHub<MonitorHub>("hubs/monitor");
        app.Map("query", async context =>
        {
            using var webSocket = await context.WebSockets.AcceptWebSocketAsync();
            Interlocked.Increment(ref state.QueryConnections);
            var buffer = new byte[1024];
            try
            {
                while ((await webSocket.ReceiveAsync(buffer, context.RequestAborted)).MessageType != WebSocketMessageType.Close)
                {
                }
            }
            catch (WebSocketException)
            {
            }
        });
        if (Directory.Exists(Folder("UpdatesPath")))
        {
            app.UseStaticFiles(new StaticFileOptions
            {
                RequestPath = settings["UpdatesEndpoint"] ?? "/updates",
                FileProvider = new PhysicalFileProvider(Folder("UpdatesPath")),
                ServeUnknownFileTypes = true
            });
        }

        app.Lifetime.ApplicationStarted.Register(() => state.Publish(settings, new Uri(app.Urls.First())));
        app.Lifetime.ApplicationStopping.Register(state.Dispose);
        return app;
    }

    private static IResult Zip(string directory)
    {
        if (!Directory.Exists(directory))
        {
            return Results.NotFound();
        }

        var stream = new MemoryStream();
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (var file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories).Where(f => Path.GetFileName(f) != "metadata.json"))
            {
                var entry = archive.CreateEntryFromFile(file, Path.GetRelativePath(directory, file));
                entry.ExternalAttributes = (int)File.GetUnixFileMode(file) << 16;
            }
        }

        stream.Position = 0;
        return Results.File(stream, "application/zip");
    }

    private static Task Main(string[] args) => Create(args).RunAsync();

    public sealed record Login(string? MachineName);
}

/// <summary>The issued tokens, the Monitors' hub connections and the messages they sent.</summary>
public sealed class ControlState(ILogger<ControlState> logger) : IDisposable
{
    private SsdpDevicePublisher? _publisher;

    public ConcurrentDictionary<string, string?> Tokens { get; } = new();

    public ConcurrentDictionary<string, (string? MachineName, HubCallerContext Context)> Connections { get; } = new();

    /// <summary>The hub messages and notifications received, in order.</summary>
    public ConcurrentQueue<(string? MachineName, string Message)> Received { get; } = new();

    /// <summary>How many launched applications opened the "/query" WebSocket.</summary>
    public int QueryConnections;

    public string Issue(string? machineName)
    {
        var token = Guid.NewGuid().ToString("N");
        Tokens[token] = machineName;
        return token;
    }

    public IEnumerable<HubCallerContext> ConnectionsOf(string machineName)
        => Connections.Values.Where(c => string.Equals(c.MachineName, machineName, StringComparison.OrdinalIgnoreCase)).Select(c => c.Context).ToArray();

    public void Receive(string? machineName, string message)
    {
        logger.LogInformation("{MachineName}: {Message}", machineName, message);
        Received.Enqueue((machineName, message));
    }

    public void Publish(IConfiguration settings, Uri baseAddress)
    {
        _publisher = new SsdpDevicePublisher(new SsdpCommunicationsServer(new SocketFactory(settings["SsdpAddress"])));
        _publisher.AddDevice(new SsdpRootDevice
        {
            DeviceTypeNamespace = settings["DeviceTypeNamespace"]!,
            DeviceType = settings["DeviceType"]!,
            FriendlyName = settings["FriendlyName"] ?? "ControlServer",
            Location = new Uri(baseAddress, "description.xml"),
            UrlBase = baseAddress
        });
    }

    public string Description => _publisher!.Devices.First().ToDescriptionDocument();

    public void Dispose() => _publisher?.Dispose();
}

/// <summary>The Monitors' hub: their status messages come in through "Query".</summary>
public sealed class MonitorHub(ControlState state) : Hub
{
    private string? MachineName => Context.GetHttpContext()?.Items["MachineName"] as string;

    public override Task OnConnectedAsync()
    {
        state.Connections[Context.ConnectionId] = (MachineName, Context);
        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        state.Connections.TryRemove(Context.ConnectionId, out _);
        return base.OnDisconnectedAsync(exception);
    }

    public void Query(string data) => state.Receive(MachineName, data);
}
