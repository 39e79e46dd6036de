/*
 * Builds a real server and a real client for tests. TestServer starts Program.Build with the
 * chosen transport on three free loopback ports and waits until its listener reports that it is
 * listening. TestClient sets up the client services in its own host, opens a TCP connection and
 * records every received message after deserializing it. It waits for the connection-ready
 * response before returning. Next removes each message it returns, so a message is consumed once.
 * Both types are meant for await using.
 */
using System.Net;
using System.Net.Sockets;
using Lorronix.Networking.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Networking;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Senders;
using Networking.Protocols.Socket;
using Networking.Protocols.Socket.Messages;
using Networking.Serialization;
using Networking.Server.Abstractions.Listeners;

namespace Networking.Server.Tests;

/// <summary>
/// The server as the start builds it, on free ports of 127.0.0.1.
/// </summary>
internal sealed class TestServer : IAsyncDisposable
{
    public WebApplication App { get; }
    /// <summary>
    /// Three separate free ports, one for each endpoint, picked when the object is built.
    /// </summary>
    public int SocketPort { get; } = FreePort();
    public int HttpPort { get; } = FreePort();
    public int GrpcPort { get; } = FreePort();

    private TestServer(string transport, string[] settings)
    {
        // The caller's settings come last, so a repeated key from a test overrides the defaults
        // here. The removal timeout of 1 is the one RuleTests relies on.
        App = Program.Build([
            $"--Infrastructure:Transport={transport}", $"--Sockets:Port={SocketPort}",
            $"--Kestrel:Endpoints:Http:Url=http://127.0.0.1:{HttpPort}", $"--Kestrel:Endpoints:Grpc:Url=http://127.0.0.1:{GrpcPort}",
            "--Sessions:SessionRemovalTimeout=1", "--Logging:LogLevel:Default=Warning", .. settings]);
    }

    public static async Task<TestServer> Start(string transport = "Sockets", params string[] settings)
    {
        var server = new TestServer(transport, settings);
        await server.App.StartAsync();
        // The listener starts on the background service's own thread.
        while (!server.Get<IServerListener>().IsListening)
        {
            // Polls every 10 ms with no upper limit.
            await Task.Delay(10);
        }

        return server;
    }

    public T Get<T>() where T : notnull => App.Services.GetRequiredService<T>();

    public async ValueTask DisposeAsync()
    {
        await App.StopAsync();
        await App.DisposeAsync();
    }

    private static int FreePort()
    {
        // Binding to port 0 makes the operating system choose a free port. Disposing the listener
        // releases the port for the server.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}

/// <summary>
/// A client built from the project's client code (Networking senders, Networking.Serialization.Protobuf serialization, Networking.Protocols.Socket TCP connection).
/// </summary>
internal sealed class TestClient : IAsyncDisposable
{
    private readonly IHost _host;
    private readonly List<IMessage> _received = [];

    public IClientConnection Connection { get; }
    public ISessionMessageSender Sessions => _host.Services.GetRequiredService<ISessionMessageSender>();
    public ISessionObjectMessageSender Objects => _host.Services.GetRequiredService<ISessionObjectMessageSender>();
    public ISessionObjectBehaviourMessageSender Behaviours => _host.Services.GetRequiredService<ISessionObjectBehaviourMessageSender>();
    public ForwardMessageSender Forwarder => _host.Services.GetRequiredService<ForwardMessageSender>();
    public AuthMessageSender Auth => _host.Services.GetRequiredService<AuthMessageSender>();
    public IMessageSerializationProvider Serializer => _host.Services.GetRequiredService<IMessageSerializationProvider>();

    private TestClient(IHost host)
    {
        _host = host;
        // The connection wraps a TCP connection from this host's factory and becomes the current
        // connection of this client's own host. Each TestClient has a separate host, so senders
        // from two clients never share a connection.
        Connection = host.Services.GetRequiredService<IClientConnectionFactory>()
            .Create(host.Services.GetRequiredService<TcpConnectionFactory>().Create());
        host.Services.GetRequiredService<ICurrentConnectionSetter>().SetCurrentConnection(Connection);
        // Subscribed before Connect, so the ready response is captured. The lock is needed because
        // this handler runs on the receive path while Next and Has read the list.
        Connection.Connection.OnMessageReceived += (_, e) =>
        {
            lock (_received) _received.Add(Serializer.GetMessage(e.Message));
        };
    }

    /// <summary>
    /// Public and static so that TransportTests can reuse its serializer. Message types are
    /// registered from the messages assembly, the keep-alive assembly and this test assembly, so
    /// message types declared in the tests also serialize. The host is started before it is
    /// returned.
    /// </summary>
    public static IHost CreateHost()
    {
        var builder = Host.CreateApplicationBuilder();
        builder.Logging.ClearProviders();
        var services = builder.Services;
        services.AddClientConnectionFactory();
        services.AddCurrentConnectionProvider();
        services.AddDefaultMessageProcessor();
        services.AddSessionMessageSenders();
        services.AddSingleton<ForwardMessageSender>();
        services.AddSingleton<AuthMessageSender>();
        services.AddSingleton<IDispatcher, Dispatcher>();
        services.AddMessageTypeProvider();
        services.ConfigureMessageTypeProvider(typeof(Message).Assembly);
        services.ConfigureMessageTypeProvider(typeof(TestClient).Assembly);
        services.AddMessageAttributeTypeProvider();
        services.ConfigureMessageAttributeTypeProvider(typeof(Message).Assembly);
        services.AddProtobufSerialization();
        services.ConfigureProtobufMessagesSerialization(typeof(Message).Assembly);
        services.ConfigureDefaultProtobufMessagesSerialization();
        services.ConfigureProtobufMessagesSerialization(typeof(KeepAliveMessage).Assembly);
        services.ConfigureProtobufMessagesSerialization(typeof(TestClient).Assembly);
        services.AddSocketProtocol();
        var host = builder.Build();
        host.Start();
        return host;
    }

    public static async Task<TestClient> Connect(TestServer server)
    {
        var client = new TestClient(CreateHost());
        await client.Connection.Connect(new Uri($"tcp://127.0.0.1:{server.SocketPort}"), CancellationToken.None);
        // Waits up to five seconds for ConnectionReadyResponse, otherwise it throws
        // TimeoutException.
        await client.Next<ConnectionReadyResponse>();
        return client;
    }

    /// <summary>
    /// Takes the first received message of type T that matches, waiting up to five seconds.
    /// </summary>
    public async Task<T> Next<T>(Func<T, bool>? match = null) where T : IMessage
    {
        // About 250 polls 20 ms apart. The counter adds up the delays, not the real elapsed time.
        for (var waited = 0; waited < 5000; waited += 20)
        {
            lock (_received)
            {
                // A null match accepts any T. The oldest matching message is taken first.
                var found = _received.OfType<T>().FirstOrDefault(m => match?.Invoke(m) ?? true);
                if (found is not null)
                {
                    // Removed so that a later call cannot return the same message.
                    _received.Remove(found);
                    return found;
                }
            }

            await Task.Delay(20);
        }

        throw new TimeoutException($"No {typeof(T).Name} received");
    }

    public bool Has<T>() where T : IMessage
    {
        // Unlike Next, this only looks and removes nothing.
        lock (_received) return _received.OfType<T>().Any();
    }

    public async ValueTask DisposeAsync()
    {
        // The connection is closed before its host stops.
        Connection.Close();
        await _host.StopAsync();
        _host.Dispose();
    }
}
