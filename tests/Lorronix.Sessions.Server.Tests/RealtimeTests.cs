/*
 * Checks the realtime side of the sessions server. A hub client must see its connection validated
 * and get connection-count pushes as other clients join and leave. Deleting a session must notify
 * connected clients, and a raw WebSocket on /query must get the same updates. Record turns each
 * hub call into a text line in a queue, so tests can wait on exact strings with Wait.Until. Each
 * test gets a fresh server that is disposed after it.
 */
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace Lorronix.Sessions.Server.Tests;

public class RealtimeTests : IDisposable
{
    private readonly SessionsServerFactory _factory = new();

    public void Dispose() => _factory.Dispose();

    /// <summary>
    /// Call this before StartAsync so that no message pushed right after connecting is missed.
    /// </summary>
    private static ConcurrentQueue<string> Record(HubConnection hub)
    {
        var received = new ConcurrentQueue<string>();
        // The payload is taken as object, and tests only look for substrings of its text form.
        hub.On<object>("ValidateConnection", vo => received.Enqueue($"ValidateConnection {vo}"));
        foreach (var method in new[] { "OrganizationConnectionListUpdated", "SessionConnectionListUpdated" })
            hub.On<string, int, int>(method, (clientId, current, max) => received.Enqueue($"{method} {clientId} {current} {max}"));
        hub.On("SessionClosed", () => received.Enqueue("SessionClosed"));
        return received;
    }

    [Fact]
    public async Task Hub_ValidatesTheConnectionAndPushesConnectionCounts()
    {
        var sessionId = await SessionsServerFactory.CreateSession(await _factory.ClientFor("org-1", "user-1"));
        var token = await _factory.Token("org-1", "user-1");
        await using var first = _factory.Hub(token, sessionId, "Unity");
        var received = Record(first);
        await first.StartAsync();
        // The test waits for the first connection's own count before the second connection joins,
        // so later counts are not mixed with startup pushes.
        await Wait.Until(() => received.Contains("SessionConnectionListUpdated Unity 1 -1"));

        // Same token and client id as the first connection, so the count under that client id
        // rises to 2.
        await using (var second = _factory.Hub(token, sessionId, "Unity"))
        {
            await second.StartAsync();
            await Wait.Until(() => received.Contains("OrganizationConnectionListUpdated Unity 2 -1") && received.Contains("SessionConnectionListUpdated Unity 2 -1"));
        }
        // When the second connection closes the count falls back to 1. This is the second time
        // that line arrives, hence a count of 2.
        await Wait.Until(() => received.Count(m => m == "SessionConnectionListUpdated Unity 1 -1") == 2);

        Assert.Contains(received, m => m.StartsWith("ValidateConnection") && m.Contains(first.ConnectionId!) && m.Contains("Unity"));
        // Serilog renders a string property with its quotes, so the check uses Contains rather
        // than Equal.
        Assert.Contains(_factory.Logs, e => e.MessageTemplate.Text.StartsWith("Client joined session") && e.Properties["SessionId"].ToString().Contains(sessionId));
        Assert.Contains(_factory.Logs, e => e.MessageTemplate.Text.StartsWith("Client left session"));
    }

    [Fact]
    public async Task Delete_TellsTheConnectedClients()
    {
        var owner = await _factory.ClientFor("org-1", "user-1");
        var sessionId = await SessionsServerFactory.CreateSession(owner);
        // A different user in the same organization, to show that the notification is not limited
        // to the owner.
        await using var hub = _factory.Hub(await _factory.Token("org-1", "user-2"), sessionId, "Monitor");
        var received = Record(hub);
        await hub.StartAsync();

        var response = await owner.DeleteAsync($"/api/sessions/{sessionId}");

        Assert.Equal(System.Net.HttpStatusCode.NoContent, response.StatusCode);
        await Wait.Until(() => received.Contains("SessionClosed"));
        // After the delete, the session is gone for its owner too.
        Assert.Equal(System.Net.HttpStatusCode.NotFound, (await owner.GetAsync($"/api/sessions/{sessionId}")).StatusCode);
    }

    [Fact]
    public async Task WebSocketQuery_ReceivesTheSameUpdates()
    {
        var owner = await _factory.ClientFor("org-1", "user-1");
        var sessionId = await SessionsServerFactory.CreateSession(owner);
        var token = await _factory.Token("org-1", "user-1");
        // The in-memory server's WebSocket client carries the auth and session headers on the
        // handshake through ConfigureRequest.
        var client = _factory.Server.CreateWebSocketClient();
        client.ConfigureRequest = request =>
        {
            request.Headers.Authorization = $"Bearer {token}";
            request.Headers["X-Lorronix-SessionId"] = sessionId;
            request.Headers["X-Lorronix-Client-Id"] = "Unity";
        };
        using var socket = await client.ConnectAsync(new Uri(_factory.Server.BaseAddress, "query"), CancellationToken.None);

        // The first frame is the validation. Two more frames are read before the delete.
        var validation = await Receive(socket);
        var messages = new List<string> { await Receive(socket), await Receive(socket) };
        await owner.DeleteAsync($"/api/sessions/{sessionId}");
        // Reading continues until a frame is exactly []. If that frame never arrives, Receive's
        // ten-second timeout throws.
        while (messages.Last() != "[]")
            messages.Add(await Receive(socket));

        Assert.Contains("\"ClientIdName\":\"Unity\"", validation);
        // One frame must be the array [client id, 1, -1].
        Assert.Contains("[\"Unity\",1,-1]", messages);
    }

    /// <summary>
    /// Returns what a single ReceiveAsync call yields, at most 4096 bytes. EndOfMessage is not
    /// checked.
    /// </summary>
    private static async Task<string> Receive(WebSocket socket)
    {
        var buffer = new byte[4096];
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var result = await socket.ReceiveAsync(buffer, timeout.Token);
        return Encoding.UTF8.GetString(buffer, 0, result.Count);
    }
}
