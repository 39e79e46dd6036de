/*
 * Builds the player's local server in a plain service collection, with in-memory configuration, a
 * temporary data folder, a fixed set of two scenes and a recorder for handled exceptions, then
 * starts it on a free loopback port before each test. Tests reach it over HTTP, WebSocket and
 * SignalR. They get a token from api/token and use it as a bearer on api/scenes, the query socket
 * and the hub, and they send ExitSession through the server's own services. Connections are
 * watched through IClientConnectionHandler, which updates asynchronously, so tests poll it with
 * Until. DisposeAsync disposes the provider and deletes the data folder.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using Lorronix.Applications.Server;
using Lorronix.Applications.Server.Communication;
using Lorronix.Applications.Server.Communication.Local;
using Lorronix.Applications.Server.Configuration;
using Lorronix.Communication.Data;
using Lorronix.Communication.Messages;
using Lorronix.Library.Core.Environments;
using Lorronix.Library.Errors;
using Lorronix.Library.Services.Communication.WebSockets;
using Lorronix.Library.Services.Scenes.Communication;
using Lorronix.Library.Services.Scenes.Data;
using Lorronix.Metadata.Scenes;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.Internal;
using Microsoft.IdentityModel.JsonWebTokens;
using FileOptions = Lorronix.Library.File.Files.FileOptions;

namespace Lorronix.Player.Server.Tests;

/// <summary>
/// The player's local server, registered and started as the Player does (AddPlayerServer, IServerLauncherService.Start).
/// </summary>
public sealed class PlayerServerTests : IAsyncLifetime
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own folder. The folder
    /// serves as content root, environment path and application data path, and files written by one
    /// test are not seen by another.
    /// </summary>
    private readonly string _data = Directory.CreateTempSubdirectory("player-server").FullName;
    /// <summary>
    /// Everything passed to IExceptionService lands here. Tests look in it for the
    /// NotSupportedException raised for message types that have no handler.
    /// </summary>
    private readonly ConcurrentQueue<object> _exceptions = new();
    private readonly HttpClient _http = new();
    private ServiceProvider _player = null!;
    private IClientConnectionHandler _clients = null!;
    /// <summary>
    /// Set in InitializeAsync from a listener bound to port 0, then forced onto the server options.
    /// </summary>
    private int _port;

    public async Task InitializeAsync()
    {
        // The configured port is replaced by the PostConfigure below. Issuer player and audience
        // applications are the values the tests expect in issued tokens and reuse in the token
        // they build themselves.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Communication:Server:Protocol"] = "http",
            ["Communication:Server:Url"] = "127.0.0.1",
            ["Communication:Server:Port"] = "1",
            ["Communication:Server:Hub"] = "/hub",
            ["Communication:Server:AppTimeoutInterval"] = "30",
            ["Communication:Server:KeepAliveInterval"] = "10",
            ["Token:Issuer"] = "player",
            ["Token:Audience"] = "applications",
            ["Token:Expires"] = "1",
            ["Token:NotBefore"] = "0",
        }).Build();
        // Binding to port 0 lets the operating system pick a free port. The listener is disposed
        // at the end of the block, which frees the port for the server to bind.
        using (var listener = new TcpListener(IPAddress.Loopback, 0))
        {
            listener.Start();
            _port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(configuration);
        services.AddLogging();
        services.AddSingleton<IHostEnvironment>(new HostingEnvironment { EnvironmentName = "Development", ApplicationName = "Player", ContentRootPath = _data });
        services.AddSingleton<IEnvironment>(new Library.Core.Environments.Environment("pc", _data));
        services.AddSingleton<IEnvironmentProvider, SystemEnvironmentProvider>();
        services.Configure<FileOptions>(options => options.ApplicationDataPath = _data);
        services.AddSingleton<IScenesService, Scenes>();
        services.AddSingleton<IExceptionService>(new ExceptionRecorder(_exceptions));
        services.AddPlayerServer(configuration);
        // The configured port moves with the number of running test hosts; the test takes a free one.
        services.PostConfigure<ServerCommunicationOptions>(options => options.Port = _port);
        _player = services.BuildServiceProvider();
        _clients = _player.GetRequiredService<IClientConnectionHandler>();
        // Start must complete before any test runs, because every test talks to the server over
        // HTTP right away.
        await _player.GetRequiredService<IServerLauncherService>().Start(default);
        // The trailing slash makes relative paths such as health and api/token resolve under the
        // server root.
        _http.BaseAddress = new Uri($"http://127.0.0.1:{_port}/");
    }

    public async Task DisposeAsync()
    {
        _http.Dispose();
        await _player.DisposeAsync();
        // The recursive delete also removes what tests wrote, such as the scenes folder.
        Directory.Delete(_data, true);
    }

    [Fact]
    public async Task Health_Token_Login_AndTheDevelopmentApiDocument()
    {
        Assert.Equal("Healthy", await _http.GetStringAsync("health"));
        // The host environment is set to Development, and the OpenAPI document served there must
        // contain the Account_Login operation.
        Assert.Contains("Account_Login", await _http.GetStringAsync("openapi/player_framework.json"));

        // The token carries the machine name and client id in the machineName and clientId claims,
        // and the configured issuer. api/account/login issues the same kind of token for other
        // values.
        var token = new JsonWebToken(await Token("pc-a", "Unity"));
        Assert.Equal("Unity", token.GetClaim("clientId").Value);
        Assert.Equal("pc-a", token.GetClaim("machineName").Value);
        Assert.Equal("player", token.Issuer);
        using var login = await _http.PostAsJsonAsync("api/account/login", new { MachineName = "pc-b", ClientId = "Monitor" });
        Assert.Equal("Monitor", new JsonWebToken(await login.Content.ReadAsStringAsync()).GetClaim("clientId").Value);

        // A request without ClientId is rejected with 400, so Token would throw on it.
        using var incomplete = await _http.PostAsJsonAsync("api/token", new { MachineName = "pc-a" });
        Assert.Equal(HttpStatusCode.BadRequest, incomplete.StatusCode);
    }

    [Fact]
    public async Task Scenes_ComeFromTheSessionScenes_ToTokenHolders()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await _http.GetAsync("api/scenes")).StatusCode);
        var forged = new JsonWebTokenHandler().CreateToken(new Microsoft.IdentityModel.Tokens.SecurityTokenDescriptor
        {
            Issuer = "player", Audience = "applications", Claims = new Dictionary<string, object> { ["clientId"] = "Unity" },
            SigningCredentials = new(new Microsoft.IdentityModel.Tokens.SymmetricSecurityKey(new byte[32]), "HS256")
        });
        Assert.Equal(HttpStatusCode.Unauthorized, (await Get("api/scenes", forged)).StatusCode);

        var token = await Token("pc-a", "Unity");
        // The list comes from the Scenes class below and has two entries. lobbyScene resolves to
        // the default scene, and a city lookup must match both identifier and version, so version
        // 2.0 gives 404.
        using var all = JsonDocument.Parse(await (await Get("api/scenes", token)).Content.ReadAsStringAsync());
        Assert.Equal(2, all.RootElement.GetArrayLength());
        using var lobby = JsonDocument.Parse(await (await Get("api/scenes/lobbyScene", token)).Content.ReadAsStringAsync());
        Assert.Equal("lobby", lobby.RootElement.GetProperty("metadata").GetProperty("identifier").GetString());
        Assert.Equal(HttpStatusCode.OK, (await Get("api/scenes/city?version=1.0", token)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await Get("api/scenes/city?version=2.0", token)).StatusCode);
    }

    [Fact]
    public async Task StaticContent_ServesTheDownloadedFiles()
    {
        Directory.CreateDirectory(Path.Combine(_data, "scenes"));
        // A file written into the scenes folder of the data path is served as static content with
        // the octet-stream type; a name with no file behind it gives 404.
        await File.WriteAllTextAsync(Path.Combine(_data, "scenes", "Lobby-lobby-1.0.lorronix"), "scene");

        using var scene = await _http.GetAsync("scenes/Lobby-lobby-1.0.lorronix");
        Assert.Equal("scene", await scene.Content.ReadAsStringAsync());
        Assert.Equal("application/octet-stream", scene.Content.Headers.ContentType!.MediaType);
        Assert.Equal(HttpStatusCode.NotFound, (await _http.GetAsync("scenes/other.lorronix")).StatusCode);
    }

    [Fact]
    public async Task UnityStandIn_ConnectsToQuery_HearsOtherClients_AndExitsOnExitSession()
    {
        var lines = new BlockingCollection<string>();
        // Runs the UnityStandIn assembly with the dotnet host that runs the tests, if
        // DOTNET_HOST_PATH is set, and points it at the server's base address.
        using var standIn = Process.Start(new ProcessStartInfo(System.Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            ArgumentList = { Path.Combine(AppContext.BaseDirectory, "UnityStandIn.dll"), "--environmentName", "Production",
                "--communicationHost", _http.BaseAddress!.ToString(), "--machineName", "\"pc-a\"" },
            RedirectStandardOutput = true,
        })!;
        // Output lines are queued so WaitFor can match them in the order they were printed.
        standIn.OutputDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
        standIn.BeginOutputReadLine();
        try
        {
            // WaitFor consumes lines, so each call only sees output that came after the previous
            // match.
            Assert.True(WaitFor(lines, "Connected"));
            await Until(() => _clients.Contains("pc-a", "Unity"));

            // Another client that connects and then closes is relayed to the running process as
            // ClientConnected, then ClientDisconnected.
            using (var other = await Connect("pc-b", "Unity"))
            {
                Assert.True(WaitFor(lines, "Message: ClientConnected"));
                await other.CloseAsync(WebSocketCloseStatus.NormalClosure, null, default);
            }
            Assert.True(WaitFor(lines, "Message: ClientDisconnected"));

            // A socket that closed but is still registered does not keep the message from the others.
            var closed = WebSocket.CreateFromStream(new MemoryStream(), new WebSocketCreationOptions { IsServer = true });
            // After Abort the socket is in the Aborted state, so any send to it fails once it is
            // registered under the id closed.
            closed.Abort();
            _player.GetRequiredService<IServerServiceProviderAccessor>().ServiceProvider.GetRequiredService<IWebSocketsConnectionService>().Add("closed", closed);
            // ExitSession targets pc-a. The process must exit with code 0 within ten seconds and
            // then drop out of the connected clients.
            await ExitSession("pc-a");
            Assert.True(standIn.WaitForExit(10000));
            Assert.Equal(0, standIn.ExitCode);
            await Until(() => !_clients.Contains("pc-a", "Unity"));
        }
        finally
        {
            // The process is killed only if it is still running, so a failed assert does not leave
            // it behind.
            if (!standIn.HasExited) standIn.Kill();
        }
    }

    [Fact]
    public async Task Hub_TakesTheAccessToken_GetsTheServerMessages_AndPassesItsQueries()
    {
        await using var anonymous = new HubConnectionBuilder().WithUrl(new Uri(_http.BaseAddress!, "hub")).Build();
        // Without an access token, negotiation with the hub fails and StartAsync throws.
        await Assert.ThrowsAsync<HttpRequestException>(() => anonymous.StartAsync());

        var token = await Token("pc-h", "Unity");
        // The token is passed through AccessTokenProvider. Messages the server pushes to Query
        // arrive as JSON strings, and only their Type is queued.
        await using var hub = new HubConnectionBuilder().WithUrl(new Uri(_http.BaseAddress!, "hub"), o => o.AccessTokenProvider = () => Task.FromResult<string?>(token)).Build();
        var received = new BlockingCollection<string>();
        hub.On<string>("Query", message => received.Add(JsonDocument.Parse(message).RootElement.GetProperty("Type").GetString()!));
        await hub.StartAsync();
        await Until(() => _clients.Contains("pc-h", "Unity"));

        // A WebSocket client that joins and leaves is reported to the hub client too, so both
        // transports receive the same server messages.
        using (var socket = await Connect("pc-b", "Unity"))
        {
            Assert.True(WaitFor(received, "ClientConnected"));
        }
        Assert.True(WaitFor(received, "ClientDisconnected"));
        await ExitSession("pc-h");
        Assert.True(WaitFor(received, "ExitSession"));

        // Ping has no handler, yet InvokeAsync returns normally; the server reports a
        // NotSupportedException through IExceptionService.
        await hub.InvokeAsync("Query", "{\"Type\":\"Ping\",\"Data\":{}}");
        Assert.Contains(_exceptions, e => e is NotSupportedException { Message: "Message handler not implemented: Ping" });
        await hub.StopAsync();
        await Until(() => !_clients.Contains("pc-h", "Unity"));
    }

    [Fact]
    public async Task Query_Rules_Unauthenticated_Duplicated_NotWebSocket_AndUnhandledMessages()
    {
        // A plain GET on the query path, with no WebSocket upgrade, is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await _http.GetAsync("query")).StatusCode);

        var anonymous = new ClientWebSocket();
        // An upgrade without a token connects, but the server then ends the socket, so the first
        // receive throws and no client is counted.
        await anonymous.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}/query"), default);
        await Assert.ThrowsAnyAsync<WebSocketException>(() => anonymous.ReceiveAsync(new byte[16], default));
        Assert.Equal(0, _clients.GetConnectedClients());

        using var first = await Connect("pc-a", "Unity");
        await Until(() => _clients.Contains("pc-a", "Unity"));
        var connectionId = _clients.GetConnectionId("pc-a", "Unity");
        // The same machine and client, differing only in letter case, count as a duplicate. The
        // second socket is dropped, and the first keeps its connection id.
        using var second = await Connect("PC-A", "unity");
        await Assert.ThrowsAnyAsync<WebSocketException>(() => second.ReceiveAsync(new byte[16], default));
        Assert.Equal(connectionId, _clients.GetConnectionId("pc-a", "Unity"));

        // Pong has no handler either and shows up only as a recorded exception, so the test polls
        // for it.
        await first.SendAsync(Encoding.UTF8.GetBytes("{\"Type\":\"Pong\",\"Data\":{}}"), WebSocketMessageType.Text, true, default);
        await Until(() => _exceptions.Any(e => e is NotSupportedException { Message: "Message handler not implemented: Pong" }));
    }

    [Fact]
    public async Task Launcher_Stop_WaitsForTheClients_ThenStopsTheServer()
    {
        var launcher = _player.GetRequiredService<IServerLauncherService>();
        var socket = await Connect("pc-a", "Unity");
        await Until(() => _clients.GetConnectedClients() == 1);

        // Stop waits for connected clients. It is still pending half a second later while the
        // socket is open, and it completes once the client closes.
        var stop = launcher.Stop(default);
        await Task.Delay(500);
        Assert.False(stop.IsCompleted);
        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, default);
        await stop.WaitAsync(TimeSpan.FromSeconds(30));

        Assert.Equal(ServerStatus.Stopped, _player.GetRequiredService<IServerStatus>().Status);
        // After Stop, nothing listens on the port, so the request fails at the connection level
        // instead of returning a status.
        await Assert.ThrowsAsync<HttpRequestException>(() => _http.GetAsync("health"));
    }

    /// <summary>
    /// Gets a token from api/token for a machine name and client id. EnsureSuccessStatusCode makes
    /// a refused request throw here, and the response body is the token itself.
    /// </summary>
    private async Task<string> Token(string machineName, string clientId)
    {
        using var response = await _http.PostAsJsonAsync("api/token", new { MachineName = machineName, ClientId = clientId });
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Sends a GET with the token as a bearer, for endpoints that need authorization.
    /// </summary>
    private Task<HttpResponseMessage> Get(string path, string token)
        => _http.SendAsync(new HttpRequestMessage(HttpMethod.Get, path) { Headers = { Authorization = new AuthenticationHeaderValue("Bearer", token) } });

    /// <summary>
    /// Opens a query socket with the bearer header set before connecting, because the header must
    /// travel with the upgrade request.
    /// </summary>
    private async Task<ClientWebSocket> Connect(string machineName, string clientId)
    {
        var socket = new ClientWebSocket();
        socket.Options.SetRequestHeader("Authorization", "Bearer " + await Token(machineName, clientId));
        await socket.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}/query"), default);
        return socket;
    }

    /// <summary>
    /// Sends "ExitSession" as the Player's session finish handler does: through the server's services.
    /// </summary>
    private async Task ExitSession(string machineName)
    {
        // The message is sent from a scope of the server's own provider, which
        // IServerServiceProviderAccessor exposes apart from the test's provider.
        await using var scope = _player.GetRequiredService<IServerServiceProviderAccessor>().ServiceProvider.CreateAsyncScope();
        await scope.ServiceProvider.GetRequiredService<ILocalServerMessageSenderService>().Send(new Message<SessionExitData>
        {
            Type = "ExitSession",
            Data = new SessionExitData { Reason = SessionExitData.SessionExitReason.SessionStopped, Targets = [machineName] }
        }, default);
    }

    /// <summary>
    /// Takes lines until the expected one appears and skips the others. Each take waits up to 30
    /// seconds, so this returns false only after 30 seconds without a new line.
    /// </summary>
    private static bool WaitFor(BlockingCollection<string> lines, string expected)
    {
        while (lines.TryTake(out var line, 30000))
        {
            if (line == expected) return true;
        }
        return false;
    }

    private static async Task Until(Func<bool> condition)
    {
        // Polls every 100 ms for up to 100 rounds, about ten seconds, then asserts once more, so a
        // timeout fails on the condition's last value.
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }

    /// <summary>
    /// Records handled exceptions so tests can inspect them in the shared queue.
    /// </summary>
    private sealed class ExceptionRecorder(ConcurrentQueue<object> exceptions) : IExceptionService
    {
        public void HandleException(object obj) => exceptions.Enqueue(obj);
    }

    /// <summary>
    /// The session's scenes: the lobby and a city scene.
    /// </summary>
    private sealed class Scenes : IScenesService
    {
        /// <summary>
        /// Only the lobby has IsDefault, so GetLobbyScene returns it. Both scenes have version 1.0,
        /// so GetScene finds city only for 1.0.
        /// </summary>
        private static readonly SceneData[] s_scenes =
        [
            new() { Metadata = new SceneMetadata { Identifier = "lobby", ApplicationVersion = "1.0" }, IsDefault = true },
            new() { Metadata = new SceneMetadata { Identifier = "city", ApplicationVersion = "1.0" } },
        ];

        public Task<SceneData?> GetLobbyScene(CancellationToken cancellationToken) => Task.FromResult(s_scenes.FirstOrDefault(s => s.IsDefault));

        public Task<SceneData?> GetScene(string identifier, string version, CancellationToken cancellationToken)
            => Task.FromResult(s_scenes.FirstOrDefault(s => s.Metadata.Identifier == identifier && s.Metadata.ApplicationVersion == version));

        public Task<IEnumerable<SceneData>> GetAllScenes(CancellationToken cancellationToken) => Task.FromResult<IEnumerable<SceneData>>(s_scenes);

        public Task Sync(IEnumerable<string> sceneIdentifiers, CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
