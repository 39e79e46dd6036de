/*
 * Drives the SignalR hub client against an in-process hub. Clients come from the factory in
 * CreateFactory, handlers are registered with On between Initialize and Start, and events report
 * connection changes. The first test checks that the client-id header reaches the hub, that server
 * calls arrive with typed arguments and that Send invokes a hub method. The second checks that
 * Start and Send complete when nothing is listening.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Communication.Protocols.SignalR;
using Lorronix.Communication.SignalR;
using Xunit;

namespace Lorronix.Library.Core.Tests;

public class HubClientTests
{
    private static IHubClientFactory CreateFactory()
    {
        // Player is the header value the hub sends back on connect.
        var services = TestServers.CoreServices(TestServers.Configuration(("Communication:ClientId", "Player")));
        services.Configure<HubClientOptions>(options => options.ConnectionTimeout = 10);
        services.AddHubConnectionFactory();
        services.AddHubClientFactory();
        return services.BuildServiceProvider().GetRequiredService<IHubClientFactory>();
    }

    [Fact]
    public async Task HubClient_ConnectsWithClientHeaders_ReceivesServerCalls_AndSends()
    {
        await using var server = await TestServers.Start(app => app.MapHub<NotificationHub>("/hub"), services => services.AddSignalR());
        await using var client = CreateFactory().Create("SessionsHubClient", new Uri(TestServers.Address(server), "hub"));
        // RunContinuationsAsynchronously keeps the awaiting test code from running inline inside
        // the SignalR callback that completes the source.
        TaskCompletionSource<object?[]> updated = new(TaskCreationOptions.RunContinuationsAsynchronously);
        TaskCompletionSource<object?[]> echoed = new(TaskCreationOptions.RunContinuationsAsynchronously);
        TaskCompletionSource disconnected = new(TaskCreationOptions.RunContinuationsAsynchronously);
        string? transport = null;
        client.OnConnected += (_, e) => transport = e.Transport;
        client.OnDisconnected += (_, _) => disconnected.TrySetResult();

        await client.Initialize(CancellationToken.None);
        // Handlers are attached before Start, because OnConnectedAsync sends
        // SessionConnectionListUpdated as soon as the connection opens and a later handler would
        // miss it.
        client.On("SessionConnectionListUpdated", [typeof(string), typeof(int), typeof(int)], args => { updated.TrySetResult(args); return Task.CompletedTask; });
        client.On("Echoed", [typeof(string)], args => { echoed.TrySetResult(args); return Task.CompletedTask; });
        await client.Start(CancellationToken.None);

        Assert.True(client.IsConnected);
        Assert.NotNull(transport);
        // The header value and the two ints from OnConnectedAsync arrive converted to the types
        // listed in On.
        Assert.Equal(["Player", 1, 5], await updated.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        await client.Send("Echo", CancellationToken.None, "hello");
        Assert.Equal(["hello"], await echoed.Task.WaitAsync(TimeSpan.FromSeconds(10)));

        await client.Stop(CancellationToken.None);
        // IsConnected is checked only after OnDisconnected has fired, which avoids a race with
        // Stop.
        await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.False(client.IsConnected);
    }

    [Fact]
    public async Task HubClient_WhenTheServerIsUnreachable_StaysDisconnected()
    {
        // A server is started and then stopped to get a port that nothing listens on.
        await using var server = await TestServers.Start(_ => { });
        var address = new Uri(TestServers.Address(server), "hub");
        await server.StopAsync();
        await using var client = CreateFactory().Create("SessionsHubClient", address);

        await client.Initialize(CancellationToken.None);
        await client.Start(CancellationToken.None);

        Assert.False(client.IsConnected);
        // Send on a disconnected client is expected to complete without throwing.
        await client.Send("Echo", CancellationToken.None, "ignored");
    }

    public sealed class NotificationHub : Hub
    {
        /// <summary>
        /// The client id is read from the HTTP request that opened the connection.
        /// </summary>
        public override Task OnConnectedAsync()
            => Clients.Caller.SendAsync("SessionConnectionListUpdated", Context.GetHttpContext()!.Request.Headers["X-Lorronix-Client-Id"].ToString(), 1, 5);

        public Task Echo(string text) => Clients.Caller.SendAsync("Echoed", text);
    }
}
