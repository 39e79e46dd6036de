/*
 * Starts a short-lived generic host with the client connection, message processing, protobuf
 * serialization and socket protocol registrations. It connects over TCP to loopback on the given
 * port and returns the Success flag of the first ConnectionReadyResponse received. The handler is
 * attached before Connect, so a response that arrives during the connect call is still seen. If no
 * response comes within 10 seconds, WaitAsync throws a TimeoutException. Before returning, the
 * connection is closed and the host is stopped; the using declaration disposes the host.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Networking;
using Networking.Connection;
using Networking.Messages;
using Networking.Protocols.Socket;
using Networking.Protocols.Socket.Messages;
using Networking.Serialization;
using Networking.Server;

namespace Lorronix.Monitor.Tests;

/// <summary>
/// A networking client from the project's own client code (Networking connection, Networking.Serialization.Protobuf serialization, Networking.Protocols.Socket TCP), as a
/// Unity client uses it: it connects and waits for the server's ready response.
/// </summary>
internal static class NetworkingClient
{
    public static async Task<bool> ConnectsAndGetsReady(int port)
    {
        var builder = Host.CreateApplicationBuilder();
        builder.Logging.ClearProviders();
        builder.Services.AddClientConnectionFactory();
        builder.Services.AddDefaultMessageProcessor();
        builder.Services.AddSingleton<IDispatcher, Dispatcher>();
        builder.Services.AddMessageTypeProvider();
        builder.Services.ConfigureMessageTypeProvider(typeof(Message).Assembly);
        builder.Services.AddMessageAttributeTypeProvider();
        builder.Services.ConfigureMessageAttributeTypeProvider(typeof(Message).Assembly);
        builder.Services.AddProtobufSerialization();
        builder.Services.ConfigureProtobufMessagesSerialization(typeof(Message).Assembly);
        builder.Services.ConfigureDefaultProtobufMessagesSerialization();
        builder.Services.ConfigureProtobufMessagesSerialization(typeof(KeepAliveMessage).Assembly);
        builder.Services.AddSocketProtocol();
        using var host = builder.Build();
        await host.StartAsync();
        var serializer = host.Services.GetRequiredService<IMessageSerializationProvider>();
        // RunContinuationsAsynchronously keeps the awaiting code off the thread that raises
        // OnMessageReceived.
        var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // A TCP connection is created first and then wrapped by the client connection factory.
        var connection = host.Services.GetRequiredService<IClientConnectionFactory>().Create(host.Services.GetRequiredService<TcpConnectionFactory>().Create());
        connection.Connection.OnMessageReceived += (_, e) =>
        {
            if (serializer.GetMessage(e.Message) is ConnectionReadyResponse response)
            {
                // TrySetResult keeps the first response and ignores any later ones.
                ready.TrySetResult(response.Success);
            }
        };
        await connection.Connect(new Uri($"tcp://127.0.0.1:{port}"), CancellationToken.None);
        var success = await ready.Task.WaitAsync(TimeSpan.FromSeconds(10));
        connection.Close();
        await host.StopAsync();
        return success;
    }
}
