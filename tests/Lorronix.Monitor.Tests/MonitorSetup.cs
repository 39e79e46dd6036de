/*
 * Builds a test fixture that starts a control server on loopback and a Monitor host registered
 * through AddMonitor, with in-memory settings that point both at folders under a per-fixture temp
 * root and at free ports. Start builds the Monitor host first, reads the device type namespace
 * from its services, and starts the server under that namespace. It then writes the server's real
 * port into the Monitor's configuration and only then starts the Monitor, so that order must hold.
 * Tests drive the server over HTTP with Command and Drop, read what the Monitor sent with Sent and
 * Statuses, and poll with Until. The TestExit double writes into the same fixture instance through
 * Exits.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using ControlServerStandIn;
using Lorronix.Applications.Application;
using Lorronix.Applications.Discovery;
using Lorronix.Library.Core.Utilities;
using Lorronix.Monitor.Library.Battery;
using Lorronix.Monitor.Library.CommandLine;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Lorronix.Monitor.Tests;

/// <summary>
/// The control-server stand-in on 127.0.0.1 and a Monitor host built through the Monitor's own registration
/// (<c>AddMonitor</c>), with the services the WPF application adds (dispatcher, exit, battery) as plain doubles.
/// </summary>
internal sealed class MonitorSetup : IAsyncDisposable
{
    /// <summary>
    /// One client, reused by Command and Drop for the fixture's whole lifetime and disposed last in
    /// DisposeAsync.
    /// </summary>
    private readonly HttpClient _http = new();

    /// <summary>
    /// The static constructor runs once per process, before any instance exists, so every later
    /// ASP.NET Core host that reads this variable and sets no URL of its own binds to loopback on
    /// an OS-chosen port.
    /// </summary>
    static MonitorSetup() => Environment.SetEnvironmentVariable("ASPNETCORE_URLS", "http://127.0.0.1:0");

    public string Root { get; } = Directory.CreateTempSubdirectory("monitor-").FullName;
    /// <summary>
    /// A random suffix of eight hex characters, so each name is 9 characters long, e.g. "M"
    /// followed by eight characters. It also feeds DeviceType, so SSDP discovery matches only this
    /// fixture's server.
    /// </summary>
    public string MachineName { get; } = "M" + Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// Reserved once, at construction, and handed to the Monitor as the networking server port.
    /// </summary>
    public int NetworkingPort { get; } = FreePort();
    /// <summary>
    /// Both Exit and ForceExit on the TestExit double increment this, so a test can see how many
    /// exits were requested but not which kind.
    /// </summary>
    public int Exits { get; private set; }
    /// <summary>
    /// Monitor and Server stay null until Start assigns them, so members that read them, such as
    /// State, ServerUri and Get, must not run before Start returns.
    /// </summary>
    public IHost Monitor { get; private set; } = null!;
    public WebApplication Server { get; private set; } = null!;
    public ControlState State => Server.Services.GetRequiredService<ControlState>();
    /// <summary>
    /// With port 0 the real port is known only after the server starts, so this is valid only after
    /// StartServer.
    /// </summary>
    public Uri ServerUri => new(Server.Urls.First());
    public string DeviceTypeNamespace { get; private set; } = null!;
    public string DeviceType => "ControlServer" + MachineName;

    /// <summary>
    /// Resolves from the Monitor's container and throws if the service isn't registered.
    /// </summary>
    public T Get<T>() where T : notnull => Monitor.Services.GetRequiredService<T>();

    /// <summary>Starts both; with <paramref name="discover"/> the Monitor finds the server over SSDP, else it gets its host on the command line.</summary>
    public static async Task<MonitorSetup> Start(bool discover = false, bool equipmentEnabled = true)
    {
        var setup = new MonitorSetup();
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { EnvironmentName = Environments.Production });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        // The in-memory source is added last, so its keys override same-named keys from earlier
        // sources. Every path sits under Root, which keeps each fixture's data apart.
        builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Communication:ClientId"] = "Monitor", ["Communication:ServerProtocol"] = "http", ["Communication:ServerHubEndpoint"] = "hubs/monitor",
            ["Communication:NetworkingServerProtocol"] = "tcp", ["Communication:NetworkingServerPort"] = setup.NetworkingPort.ToString(),
            ["Communication:KeepAliveInterval"] = "1", ["Communication:ConnectionTimeout"] = "30", ["Communication:InitialReconnectDelay"] = "1",
            ["Communication:AutomaticReconnect"] = "false", ["Communication:ReconnectDelays:0"] = "0", ["Communication:ServerTimeout"] = "30",
            ["Communication:AutodiscoveryDeviceTypeNamespace"] = "lorronix", ["Communication:AutodiscoveryDeviceType"] = setup.DeviceType,
            ["Communication:AutodiscoverySpan"] = "1", ["Communication:BatterySpan"] = "0.3", ["Communication:UpdatesEndpoint"] = "updates/",
            ["Configuration:UserDataPath"] = setup.Root + "/user", ["Configuration:ApplicationDataPath"] = setup.Root + "/data",
            ["Configuration:LogsPath"] = setup.Root + "/logs", ["Cache:Path"] = setup.Root + "/cache",
            ["FileService:UserDataPath"] = setup.Root + "/files", ["FileService:ApplicationDataPath"] = setup.Root + "/files/data",
            ["FileService:MaximumCompressionRatio"] = "1000", ["Sparkle:AppCastFileName"] = "appcast.xml",
            ["Sparkle:PublicKey"] = Convert.ToBase64String(new byte[32]), ["Sparkle:InstallerArguments"] = "/S",
        });
        // Without discovery, --serverHost sends the Monitor straight to loopback. With discovery
        // only the machine name is passed, and the host has to come from SSDP.
        string[] args = discover ? ["--machineName", setup.MachineName] : ["--machineName", setup.MachineName, "--serverHost", "127.0.0.1"];
        // The options come from the array built above, not from the test process's own arguments.
        builder.Services.AddMonitor(builder.Configuration, MonitorCommandLineOptions.Parse(args));
        // These doubles are registered after AddMonitor. Where AddMonitor registers the same
        // interfaces, GetRequiredService returns the last registration, so these are the ones
        // resolved.
        builder.Services.AddSingleton<IApplicationDispatcherService>(new InlineDispatcher());
        builder.Services.AddSingleton<IApplicationExitService>(new TestExit(setup));
        builder.Services.AddSingleton<IBatteryInfoProvider>(new TestBattery());
        builder.Services.AddSingleton<IDeviceIpAddressService>(new LoopbackAddress());
        setup.Monitor = builder.Build();

        // This call needs the built host's services, which is why Build happens before the server
        // starts. The server has to announce under the same namespace the Monitor searches.
        setup.DeviceTypeNamespace = setup.Get<IDeviceTypeNamespaceProvider>().GetDeviceTypeNamespaceWithMajorBaseShortVersion("lorronix", setup.Get<IVersionProvider>());
        // Without discovery the server announces another device type, so only the command-line host can lead to it.
        setup.Server = await setup.StartServer(discover ? setup.DeviceType : "Other", equipmentEnabled);
        // This is written after Build but before StartAsync, so the Monitor is given the port the
        // server actually bound on 127.0.0.1.
        builder.Configuration["Communication:ServerPort"] = setup.ServerUri.Port.ToString();
        await setup.Monitor.StartAsync();
        return setup;
    }

    /// <summary>
    /// Public so a test can start a second server, e.g. one with another device type. It reads
    /// DeviceTypeNamespace, which Start sets before calling it.
    /// </summary>
    public async Task<WebApplication> StartServer(string deviceType, bool equipmentEnabled = true)
    {
        // Only the updates folder is created on disk here; the other server paths are only passed
        // on as arguments.
        Directory.CreateDirectory(Root + "/server/updates");
        // The Equipments entry keyed by MachineName carries equipmentEnabled, so a test can start
        // the server with this machine disabled.
        var server = ControlServer.Create([
            "--urls=http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning", "--ControlServer:DeviceTypeNamespace=" + DeviceTypeNamespace,
            "--ControlServer:DeviceType=" + deviceType, $"--ControlServer:Equipments:{MachineName}={equipmentEnabled}",
            $"--ControlServer:ApplicationsPath={Root}/server/applications", $"--ControlServer:NativeAssembliesPath={Root}/server/native",
            $"--ControlServer:UpdatesPath={Root}/server/updates", "--ControlServer:SsdpAddress=127.0.0.1"]);
        await server.StartAsync();
        return server;
    }

    /// <summary>Posts a command <c>{Type, Data}</c> for this machine to the stand-in, which sends it through the hub.</summary>
    public async Task Command(string type, object data)
        => (await _http.PostAsJsonAsync(new Uri(ServerUri, "api/Commands/" + MachineName), new { Type = type, Data = data }, JsonSerializerOptions.Default)).EnsureSuccessStatusCode();

    /// <summary>Drops this machine's hub connection on the server side.</summary>
    public async Task Drop() => (await _http.DeleteAsync(new Uri(ServerUri, "api/Commands/" + MachineName))).EnsureSuccessStatusCode();

    /// <summary>The messages of a type the Monitor sent to a stand-in (by default the first one), as their Data.</summary>
    public JsonElement[] Sent(string type, WebApplication? server = null) => (server ?? Server).Services.GetRequiredService<ControlState>().Received
        .Where(r => r.MachineName is null || r.MachineName == MachineName).Select(r => JsonDocument.Parse(r.Message).RootElement)
        .Where(m => m.GetProperty("Type").GetString() == type).Select(m => m.GetProperty("Data")).ToArray();

    /// <summary>
    /// Counts StatusChanged messages to the default server whose Data matches both Group and Name,
    /// e.g. two reports for the same pair give 2.
    /// </summary>
    public int Statuses(string group, string name)
        => Sent("StatusChanged").Count(d => d.GetProperty("Group").GetString() == group && d.GetProperty("Name").GetString() == name);

    /// <summary>
    /// The condition is checked before each 50 ms wait, so a true condition returns at once. With
    /// the default 20 seconds, a condition that stays false fails the assertion at the check after
    /// the 400th wait. waited sums the requested delays, not the elapsed time.
    /// </summary>
    public static async Task Until(Func<bool> condition, int seconds = 20)
    {
        for (var waited = 0; !condition(); waited += 50)
        {
            Assert.True(waited < seconds * 1000, "Timed out");
            await Task.Delay(50);
        }
    }

    /// <summary>
    /// Binding port 0 makes the OS choose a free port, and disposing the listener releases it
    /// before the number is returned.
    /// </summary>
    public static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>
    /// The Monitor is stopped before the server, so its connections close while the server is still
    /// up. The cast is needed because IHost is declared only as IDisposable.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await Monitor.StopAsync();
        await ((IAsyncDisposable)Monitor).DisposeAsync();
        await Server.StopAsync();
        await Server.DisposeAsync();
        _http.Dispose();
    }

    /// <summary>
    /// Runs callbacks on the calling thread, so anything the Monitor dispatches runs synchronously.
    /// DispatchAsync ignores its token.
    /// </summary>
    private sealed class InlineDispatcher : IApplicationDispatcherService
    {
        public void Dispatch(Action callback) => callback();

        public Task DispatchAsync(Func<Task> callback, CancellationToken cancellationToken) => callback();
    }

    /// <summary>
    /// Counts exit requests on the fixture instead of ending the test process.
    /// </summary>
    private sealed class TestExit(MonitorSetup setup) : IApplicationExitService
    {
        public void Exit() => setup.Exits++;

        public void ForceExit() => setup.Exits++;
    }

    /// <summary>
    /// Reports a constant level of 77 and plugged in, so battery data the Monitor sends has known
    /// values.
    /// </summary>
    private sealed class TestBattery : IBatteryInfoProvider
    {
        public int Level => 77;

        public bool Plugged => true;
    }

    /// <summary>SSDP over the loopback interface, so discovery needs no network interface with a gateway.</summary>
    private sealed class LoopbackAddress : IDeviceIpAddressService
    {
        /// <summary>
        /// All three members answer with loopback, and SetLocalIpAddress ignores its argument, so
        /// the address can never move off 127.0.0.1.
        /// </summary>
        public string GetLocalIpAddress() => "127.0.0.1";

        public void SetLocalIpAddress(string ipAddress)
        {
        }

        public IEnumerable<string> FindSuitableIpAddresses() => ["127.0.0.1"];
    }
}
