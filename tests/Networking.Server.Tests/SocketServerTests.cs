/*
 * Exercises the server end to end over the "Sockets" transport. Each test starts a TestServer and
 * connects one or more TestClient instances. It sends requests through their Auth, Sessions,
 * Objects, Behaviours and Forwarder members, then checks the direct answer and the notices other
 * clients pick up through Next. Most tests start from SessionWithTwo, where the first client
 * creates session "s" and joins before the second, so notices about later actions reach the other
 * client. Tests own their server and clients through await using; LogCapture collects formatted
 * log lines with their structured tags for the analytics test.
 */
using System.Net.Sockets;
using Microsoft.Extensions.Logging;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Sessions;

namespace Networking.Server.Tests;

/// <summary>
/// Behaviour message with RequiresPersistence; the persistence tests set its behaviour id before
/// forwarding it, and read X back from what the server replays.
/// </summary>
[RequiresPersistence]
public class PositionMessage : BehaviourMessage
{
    public int X { get; set; }
}

/// <summary>
/// Plain message with no behaviour id, used only to test forwarding to all, to listed targets and
/// to all but listed clients; Text starts empty rather than null.
/// </summary>
public class ChatMessage : Message
{
    public string Text { get; set; } = "";
}

/// <summary>
/// One test per job, through the server as the start builds it, on the socket transport.
/// </summary>
public class SocketServerTests
{
    /// <summary>Server with a session "s" that clients a and b have joined.</summary>
    internal static async Task<(TestServer, TestClient, TestClient)> SessionWithTwo(params string[] settings)
    {
        // The transport is fixed to "Sockets" and settings are passed on as extra start arguments;
        // the caller owns and must dispose the server and both clients.
        var server = await TestServer.Start("Sockets", settings);
        var a = await TestClient.Connect(server);
        var b = await TestClient.Connect(server);
        await a.Sessions.CreateSession("s");
        await a.Sessions.JoinSession("s", "a");
        await b.Sessions.JoinSession("s", "b");
        return (server, a, b);
    }

    [Fact]
    public async Task Job01_02_ConnectGetsReady_AndAuthenticates()
    {
        // With no arguments the server starts with its default settings.
        await using var server = await TestServer.Start();
        await using var a = await TestClient.Connect(server);

        Assert.True((await a.Auth.Authenticate("a", [1, 2, 3])).Success);

        // Once closed, a request fails instead of waiting for a reply that never comes.
        a.Connection.Close();
        // WaitAsync bounds the wait to 5 seconds: a hang ends in TimeoutException, which is not
        // the expected InvalidOperationException, so the test fails rather than blocking.
        await Assert.ThrowsAsync<InvalidOperationException>(() => a.Auth.Authenticate("a", [1, 2, 3]).WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public async Task Job03_04_CreateSession_ThenQueryIt()
    {
        await using var server = await TestServer.Start();
        await using var a = await TestClient.Connect(server);

        Assert.True((await a.Sessions.CreateSession("s")).Success);
        var query = await a.Sessions.QuerySession("s");
        Assert.True(query.Success && query.Exists);
        // A name that was never created answers with Exists false.
        Assert.False((await a.Sessions.QuerySession("other")).Exists);
    }

    [Fact]
    public async Task Job05_Join_AnswersJoiner_AndNotifiesOthers()
    {
        await using var server = await TestServer.Start();
        await using var a = await TestClient.Connect(server);
        await using var b = await TestClient.Connect(server);
        await a.Sessions.CreateSession("s");
        await a.Sessions.JoinSession("s", "a");

        var joined = await b.Sessions.JoinSession("s", "b");

        Assert.True(joined.Success);
        // Order() makes the check independent of the order in which the server lists clients.
        Assert.Equal(["a", "b"], joined.Clients.Select(c => c.ClientId).Order());
        Assert.True(joined.Clients.Single(c => c.ClientId == "b").IsSelf);
        // a was already in the session, so it gets a JoinSessionResponse as a notice; the
        // predicate picks the one about b, which lists only b and is not marked as self for a.
        var notice = await a.Next<JoinSessionResponse>(r => r.Clients.Any(c => c.ClientId == "b"));
        Assert.False(notice.Clients.Single().IsSelf);
    }

    [Fact]
    public async Task Job06_Leave_NotifiesOthers_AndEmptySessionIsRemovedAfterTimeout()
    {
        var (server, a, b) = await SessionWithTwo();
        // a is not covered by await using because it is disposed by hand partway through.
        await using var _ = server;
        await using var __ = b;

        Assert.True((await a.Sessions.LeaveSession("s")).Success);
        Assert.Equal("a", (await b.Next<LeaveSessionResponse>()).ClientId);

        // With a disposed and b's connection closed, no client of s is connected, yet 300 ms later
        // the session must still exist, so removal is not immediate.
        await a.DisposeAsync();
        b.Connection.Close();
        await Task.Delay(300);
        Assert.NotNull(server.Get<ISessionManager>().GetSessionById("s"));
        // Polls at most 100 times at 100 ms, about 10 seconds, and stops as soon as the session is
        // gone.
        for (var i = 0; i < 100 && server.Get<ISessionManager>().GetSessionById("s") is not null; i++) await Task.Delay(100);
        Assert.Null(server.Get<ISessionManager>().GetSessionById("s"));
    }

    [Fact]
    public async Task Job07_CreateObject_OwnerGetsAuthority_OthersGetOwner()
    {
        var (server, a, b) = await SessionWithTwo();
        await using var _ = server; await using var __ = a; await using var ___ = b;

        // The second argument is false here; the tests that check persistence pass true in that
        // place.
        var created = await a.Objects.CreateObject("o", false, true, new Dictionary<MessageParam, MessageParam>());

        Assert.True(created.Success && created.CreateSessionObjectsData.Single().Authority);
        var seen = (await b.Next<CreateSessionObjectResponse>()).CreateSessionObjectsData.Single();
        Assert.Equal(("o", false, "a"), (seen.SessionObject.Id, seen.Authority, seen.CurrentOwner));
        // Creating the same id a second time answers with error code 1.
        Assert.Equal(1, (await a.Objects.CreateObject("o", false, true, new Dictionary<MessageParam, MessageParam>())).ErrorCode);
    }

    [Fact]
    public async Task Job08_DestroyObject_OnlyByAuthority()
    {
        var (server, a, b) = await SessionWithTwo();
        await using var _ = server; await using var __ = a; await using var ___ = b;
        await a.Objects.CreateObject("o", false, true, new Dictionary<MessageParam, MessageParam>());

        // b never held authority over "o", so its destroy is refused with code 2 and the object
        // survives for a to destroy.
        Assert.Equal(2, (await b.Objects.DestroyObjects(["o"])).ErrorCode);
        Assert.True((await a.Objects.DestroyObjects(["o"])).Success);
        // The predicate waits for a successful notice, so b reads the report of a's destroy.
        Assert.Equal("o", (await b.Next<DestroySessionObjectResponse>(r => r.Success)).DestroySessionObjectsData.Single().SessionObjectId);
        Assert.Equal(1, (await a.Objects.DestroyObjects(["o"])).ErrorCode);

        // A partly failed destroy still tells the others of the object it did destroy.
        await a.Objects.CreateObject("p", false, true, new Dictionary<MessageParam, MessageParam>());
        // "o" is already gone, so the batch reports code 1 overall even though "p" was destroyed.
        Assert.Equal(1, (await a.Objects.DestroyObjects(["p", "o"])).ErrorCode);
        Assert.Equal("p", (await b.Next<DestroySessionObjectResponse>(r => r.DestroySessionObjectsData.Any(d => d.Success))).DestroySessionObjectsData.Single(d => d.Success).SessionObjectId);
    }

    [Fact]
    public async Task Job09_10_RequestAuthority_AndGiveItUp()
    {
        var (server, a, b) = await SessionWithTwo();
        await using var _ = server; await using var __ = a; await using var ___ = b;
        await a.Objects.CreateObject("o", false, true, new Dictionary<MessageParam, MessageParam>());
        // With OnlyWhenAuthorityIsFree set, the request can succeed only while nobody holds
        // authority; while a holds it the answer is code 16.
        RequestSessionObjectAuthorityData whenFree = new() { SessionObjectId = "o", OnlyWhenAuthorityIsFree = true };

        Assert.Equal(16, (await b.Objects.RequestObjectsAuthority([whenFree])).ErrorCode);
        Assert.True((await a.Objects.LeaveObjectsAuthority(["o"])).Success);
        // Once a gives up authority, b is told the object now has an empty owner.
        Assert.Equal("", (await b.Next<SessionObjectAuthorityResponse>(r => r.Success)).SessionObjectsAuthorityData.Single().Owner);

        var granted = await b.Objects.RequestObjectsAuthority([whenFree]);
        Assert.True(granted.Success && granted.SessionObjectsAuthorityData.Single().Authority);
        Assert.Equal("b", (await a.Next<SessionObjectAuthorityResponse>(r => r.SessionObjectsAuthorityData.Any(d => d.Owner == "b"))).SessionObjectsAuthorityData.Single().Owner);
        // a no longer holds authority, so leaving it again is refused with code 2.
        Assert.Equal(2, (await a.Objects.LeaveObjectsAuthority(["o"])).ErrorCode);
    }

    [Fact]
    public async Task Job11_QueryObjects_ListsObjectsAndBehaviours()
    {
        var (server, a, b) = await SessionWithTwo();
        await using var _ = server; await using var __ = a; await using var ___ = b;
        await a.Objects.CreateObject("o", true, true, new Dictionary<MessageParam, MessageParam>());
        await a.Behaviours.InitializeBehaviours(new ObjectBehaviourRegisterData { SessionObjectId = "o", BehavioursData = [new() { BehaviourId = "bh" }] });

        // The answer to b lists the behaviour ids, while the objects arrive separately as
        // CreateSessionObjectResponse notices.
        Assert.Equal(["bh"], (await b.Sessions.QuerySessionObjects("s", "b")).BehaviourIds);
        var objects = await b.Next<CreateSessionObjectResponse>(r => r.CreateSessionObjectsData.Any(d => !d.Authority && d.CurrentOwner == "a"));
        // The object was created with true as its second argument, and b sees it as persistent.
        Assert.True(objects.CreateSessionObjectsData.Single().SessionObject.GetIsPersistent());
    }

    [Fact]
    public async Task Job12_SessionProperties_SetGetDelete()
    {
        var (server, a, b) = await SessionWithTwo();
        await using var _ = server; await using var __ = a; await using var ___ = b;

        Assert.True((await a.Sessions.SetSessionProperty("level", 3)).Success);
        // b is notified of the set, with the key in the single response entry.
        Assert.Equal("level", (await b.Next<SessionPropertyOperationResponse>()).GetSingleResponseData().PropertyKey);
        Assert.Equal(3, (await b.Sessions.GetSessionProperty("level")).GetSingleResponseData().Value!.UntypedValue);
        Assert.True((await b.Sessions.ClearSessionProperty("level")).GetSingleResponseData().Success);
        var missing = (await a.Sessions.GetSessionProperty("level")).GetSingleResponseData();
        // After b clears the key, a get reports failure with code 1.
        Assert.Equal((false, 1), (missing.Success, missing.ErrorCode));
    }

    /// <summary>
    /// Last keeps only the newest message (2), All keeps both in send order (1, 2), and None keeps
    /// nothing.
    /// </summary>
    [Theory]
    [InlineData(PersistenceType.Last, new[] { 2 })]
    [InlineData(PersistenceType.All, new[] { 1, 2 })]
    [InlineData(PersistenceType.None, new int[0])]
    public async Task Job13_15_InitializeBehaviours_ReplaysKeptMessagesToLateJoiner(PersistenceType kind, int[] replayed)
    {
        var (server, a, b) = await SessionWithTwo();
        await using var _ = server; await using var __ = a; await using var ___ = b;
        await a.Objects.CreateObject("o", true, true, new Dictionary<MessageParam, MessageParam>());
        var register = new ObjectBehaviourRegisterData { SessionObjectId = "o", BehavioursData = [new() { BehaviourId = "bh", PersistType = kind }] };
        // The server assigns IntBehaviourId; when the late joiner registers the same behaviour
        // later, it must get the same id back.
        var id = (await a.Behaviours.InitializeBehaviours(register)).ObjectBehavioursData.Single().BehavioursData.Single().IntBehaviourId;
        foreach (var x in new[] { 1, 2 })
        {
            var message = new PositionMessage { X = x };
            // The behaviour id ties the message to the registered behaviour, whose persistence
            // type decides what the server keeps.
            message.SetBehaviourId(id);
            await a.Forwarder.Forward(message);
        }

        // Waiting until b has seen X = 2 means both forwards were handled before the late client
        // registers.
        Assert.Equal(2, (await b.Next<PositionMessage>(m => m.X == 2)).X);
        await using var late = await TestClient.Connect(server);
        await late.Sessions.JoinSession("s", "late");
        var data = (await late.Behaviours.InitializeBehaviours(register)).ObjectBehavioursData.Single().BehavioursData.Single();
        Assert.Equal(id, data.IntBehaviourId);
        // Kept messages come back as serialized bytes in UntypedValue and are turned back into
        // PositionMessage through the late client's serializer.
        Assert.Equal(replayed, data.Messages.Select(m => ((PositionMessage)late.Serializer.GetMessage((byte[])m.UntypedValue!)).X));
    }

    [Fact]
    public async Task Job14_Forward_ToAll_ToTargets_ToAllExcept()
    {
        var (server, a, b) = await SessionWithTwo();
        await using var _ = server; await using var __ = a; await using var ___ = b;
        await using var c = await TestClient.Connect(server);
        // c joins third, so there are three receivers for the forwarding cases.
        await c.Sessions.JoinSession("s", "c");

        Assert.True((await a.Forwarder.Forward(new ChatMessage { Text = "all" })).Success);
        await b.Next<ChatMessage>(m => m.Text == "all");
        await c.Next<ChatMessage>(m => m.Text == "all");

        // "to c" goes only to c; ForwardExcept leaves out b alone, so the sender a receives "not
        // b" as well.
        await a.Forwarder.Forward(new ChatMessage { Text = "to c" }, ["c"]);
        await a.Forwarder.ForwardExcept(new ChatMessage { Text = "not b" }, ["b"]);
        await c.Next<ChatMessage>(m => m.Text == "to c");
        await c.Next<ChatMessage>(m => m.Text == "not b");
        await a.Next<ChatMessage>(m => m.Text == "not b");
        // b was a target of neither later forward, so Has must find no further ChatMessage for it.
        Assert.False(b.Has<ChatMessage>());
    }

    [Fact]
    public async Task Job16_05_SaveAndLoadState_ThenClientRejoins()
    {
        var (server, a, b) = await SessionWithTwo();
        await using var _ = server; await using var __ = a; await using var ___ = b;
        await a.Sessions.SetSessionProperty("level", 3);
        await a.Objects.CreateObject("o", true, true, new Dictionary<MessageParam, MessageParam>());
        var register = new ObjectBehaviourRegisterData { SessionObjectId = "o", BehavioursData = [new() { BehaviourId = "bh", PersistType = PersistenceType.Last }] };
        var id = (await a.Behaviours.InitializeBehaviours(register)).ObjectBehavioursData.Single().BehavioursData.Single().IntBehaviourId;
        var position = new PositionMessage { X = 7 };
        position.SetBehaviourId(id);
        await a.Forwarder.Forward(position);

        var manager = server.Get<ISessionManager>();
        using var saved = new MemoryStream();
        // The state is saved to memory, rewound and loaded back into the same manager.
        await manager.Save(saved);
        saved.Position = 0;
        await manager.Load(saved);

        await using var again = await TestClient.Connect(server);
        // A fresh connection joining as "a" is matched to the loaded client entry and listed first
        // as self.
        var rejoined = await again.Sessions.JoinSession("s", "a");
        Assert.True(rejoined.Success && rejoined.Clients.First().IsSelf);
        Assert.Equal(3, rejoined.SessionProperties["level"].UntypedValue);
        var data = (await again.Behaviours.InitializeBehaviours(register)).ObjectBehavioursData.Single().BehavioursData.Single();
        // The Last behaviour's single kept message, X = 7, survives the save and load.
        Assert.Equal(7, ((PositionMessage)again.Serializer.GetMessage((byte[])data.Messages.Single().UntypedValue!)).X);
        // b has not rejoined: it has no connection, and sending to all leaves it out.
        Assert.True((await again.Forwarder.Forward(new ChatMessage { Text = "all" }).WaitAsync(TimeSpan.FromSeconds(10))).Success);
        // A client of another session leaving s is answered; the log of s's clients lists b without a connection.
        await using var d = await TestClient.Connect(server);
        // d creates and joins its own session "d", so it is in a session but not in s.
        await d.Sessions.CreateSession("d");
        await d.Sessions.JoinSession("d", "d");
        // Leaving s from outside is still answered, with an empty ClientId, within a 10-second
        // bound.
        Assert.Empty((await d.Sessions.LeaveSession("s").WaitAsync(TimeSpan.FromSeconds(10))).ClientId);
        // The console keys (S, L, I) log at Debug, which Lorronix.Networking.Server's settings show.
        Assert.True(server.Get<ILogger<ServerConsoleDebug>>().IsEnabled(LogLevel.Debug));
    }

    [Fact]
    public async Task Job17_Analytics_LogsSessionEventsWithTelemetryTags()
    {
        // The analytics log category is switched on at Information through a command-line style
        // setting.
        await using var server = await TestServer.Start("Sockets", "--Logging:LogLevel:Networking.Server.Analytics=Information");
        var logs = new LogCapture();
        // The provider is added before any client request, so the session events that follow reach
        // it.
        server.Get<ILoggerFactory>().AddProvider(logs);
        await using var a = await TestClient.Connect(server);

        await a.Sessions.CreateSession("s");
        await a.Sessions.JoinSession("s", "a");
        await a.Sessions.QuerySession("s"); // the join is logged after its answer

        // Tags come from the logger's structured state, looked up under the key the analytics code
        // uses.
        Assert.Contains(logs.Entries, e => e.Message == "Session added: s" && e.Tags["sessionId.Lorronix.Session.Id"] as string == "s");
        Assert.Contains(logs.Entries, e => e.Message == "Client joined session: s" && e.Tags["sessionId.Lorronix.Session.Id"] as string == "s");
    }

    [Fact]
    public async Task Job18_KeepAlive_KeepsAnsweringClients_AndDropsDeadConnections()
    {
        // With DeadTime=2, a connection that stays silent can be dropped; the raw socket below
        // never sends anything.
        await using var server = await TestServer.Start("Sockets", "--KeepAlive:DeadTime=2");
        await using var a = await TestClient.Connect(server);
        using var silent = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        await silent.ConnectAsync("127.0.0.1", server.SocketPort);

        // The loop reads until the server closes the socket (0 bytes) or resets it
        // (SocketException); cancellation after 8 seconds is not caught, so the test fails if the
        // server never drops it.
        var buffer = new byte[4096];
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8));
        try
        {
            while (await silent.ReceiveAsync(buffer, timeout.Token) > 0)
            {
            }
        }
        catch (SocketException)
        {
        }

        // a, connected throughout, must still be answered after the silent connection is dropped.
        Assert.True((await a.Sessions.CreateSession("still-alive")).Success);
    }
}

/// <summary>
/// Serves as both provider and logger: CreateLogger returns the same instance for every category,
/// so all entries go into one list.
/// </summary>
internal sealed class LogCapture : ILoggerProvider, ILogger
{
    public List<(string Message, Dictionary<string, object?> Tags)> Entries { get; } = [];

    public ILogger CreateLogger(string categoryName) => this;
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    /// <summary>
    /// Accepts every level itself; the factory's configured filters still decide which categories
    /// reach it.
    /// </summary>
    public bool IsEnabled(LogLevel logLevel) => true;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // Structured state is read as key/value pairs; state of any other shape gives an empty tag
        // set, and ToDictionary throws if a key repeats.
        var tags = (state as IEnumerable<KeyValuePair<string, object?>>)?.ToDictionary(p => p.Key, p => p.Value) ?? [];
        // The lock guards the list because server threads may log while the test reads or writes
        // entries.
        lock (Entries) Entries.Add((formatter(state, exception), tags));
    }

    /// <summary>
    /// Nothing is held, so disposing does nothing.
    /// </summary>
    public void Dispose()
    {
    }
}
