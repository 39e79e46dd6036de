/*
 * Checks the gRPC and SignalR transports. For each one it starts the server, reads the ready
 * response, sends a CreateSession request and reads the reply, then requests /health on the HTTP
 * port. Message bodies are the same serialized bytes the TCP client uses. They are written and
 * read by one serializer taken from a client host built once for the class.
 */
using System.Threading.Channels;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Networking.Messages;
using Networking.Protocols.Grpc.Shared;
using Networking.Serialization;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Client;
using SignalRShared = Networking.Protocols.SignalR.Shared;

namespace Networking.Server.Tests;

/// <summary>
/// The gRPC and SignalR transports: ready response, a session request, /health.
/// </summary>
public class TransportTests
{
    /// <summary>
    /// Built once when the class is first used and shared by both tests.
    /// </summary>
    private static readonly IMessageSerializationProvider s_serializer =
        TestClient.CreateHost().Services.GetRequiredService<IMessageSerializationProvider>();

    private static byte[] Bytes<T>(T message) where T : IMessage => s_serializer.GetBytes(message).ToArray();

    [Fact]
    public async Task Grpc_ReadyResponse_CreateSession_Health()
    {
        await using var server = await TestServer.Start("Grpc");
        using var channel = GrpcChannel.ForAddress($"http://127.0.0.1:{server.GrpcPort}");
        var service = channel.CreateGrpcService<INetworkChannel>();
        // The client id travels as gRPC metadata, and the same context with client id g1 goes with
        // both Subscribe and Send.
        var context = new CallContext(new CallOptions(new Metadata { { HeaderNames.ClientId, "g1" } }));

        // Subscribe opens the server stream, and its first item must be the ready response.
        await using var stream = service.Subscribe(context).GetAsyncEnumerator();
        Assert.True(await stream.MoveNextAsync());
        Assert.True(((ConnectionReadyResponse)s_serializer.GetMessage(stream.Current.Data!)).Success);

        // Send is a separate call, and the reply to it arrives on the subscribed stream.
        await service.Send(new Networking.Protocols.Grpc.Shared.Message { Data = Bytes(new CreateSessionMessage { SessionId = "g" }) }, context);
        Assert.True(await stream.MoveNextAsync());
        Assert.True(((CreateSessionResponse)s_serializer.GetMessage(stream.Current.Data!)).Success);

        using var http = new HttpClient();
        // /health is served on the HTTP port even when the transport is gRPC.
        Assert.Equal("Healthy", await http.GetStringAsync($"http://127.0.0.1:{server.HttpPort}/health"));
    }

    [Fact]
    public async Task SignalR_ReadyResponse_CreateSession_Health()
    {
        await using var server = await TestServer.Start("SignalR");
        // The unbounded channel buffers pushes until the test reads them, in arrival order.
        var received = Channel.CreateUnbounded<SignalRShared.Message>();
        await using var hub = new HubConnectionBuilder()
            .WithUrl($"http://127.0.0.1:{server.HttpPort}/{SignalRShared.Constants.HubEndpoint}",
                options => options.Headers[SignalRShared.HeaderNames.ClientId] = "r1")
            .Build();
        // Registered before StartAsync, so the ready response pushed right after connecting is not
        // lost.
        hub.On<SignalRShared.Message>(SignalRShared.Constants.ClientMethodName, message => received.Writer.TryWrite(message));
        await hub.StartAsync();

        Assert.True(((ConnectionReadyResponse)s_serializer.GetMessage((await received.Reader.ReadAsync()).Data)).Success);
        // The server's reply comes back through the client method, not as the result of
        // InvokeAsync.
        await hub.InvokeAsync(SignalRShared.Constants.ServerMethodName, new SignalRShared.Message { Data = Bytes(new CreateSessionMessage { SessionId = "r" }) });
        Assert.True(((CreateSessionResponse)s_serializer.GetMessage((await received.Reader.ReadAsync()).Data)).Success);

        using var http = new HttpClient();
        // The health check must also pass with the SignalR transport.
        Assert.Equal("Healthy", await http.GetStringAsync($"http://127.0.0.1:{server.HttpPort}/health"));
    }
}
