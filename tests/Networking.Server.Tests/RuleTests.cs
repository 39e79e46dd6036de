/*
 * Exercises the socket server's rules through real TCP clients. It covers numeric error codes for
 * missing sessions, duplicates and callers outside a session, and what happens to authority and
 * temporary objects when a client leaves. It also checks that rejoining stops a pending session
 * removal and which clients a saved message is replayed to. Servers and clients are held with
 * await using, so each is stopped after its test.
 */
using Networking.Messages;
using Networking.Messages.Senders;
using Networking.Server.Persistence;
using Networking.Server.Sessions;

namespace Networking.Server.Tests;

/// <summary>
/// The rules the jobs rest on: error codes, authority, removal timeout, forward targets.
/// </summary>
public class RuleTests
{
    [Fact]
    public async Task ErrorCodes_ForMissingSessionsDuplicatesAndClientsOutsideASession()
    {
        await using var server = await TestServer.Start();
        await using var a = await TestClient.Connect(server);
        await using var outside = await TestClient.Connect(server);
        await a.Sessions.CreateSession("s");
        await a.Sessions.JoinSession("s", "a");

        // Here code 1 means a duplicate create, while in other calls it means a missing session or
        // object, so codes must be read per request type.
        Assert.Equal(1, (await a.Sessions.CreateSession("s")).ErrorCode);
        Assert.Equal(1, (await outside.Sessions.JoinSession("missing", "x")).ErrorCode);
        // Joining as client id "a" while "a" is already in s gives 2.
        Assert.Equal(2, (await outside.Sessions.JoinSession("s", "a")).ErrorCode);
        Assert.Equal(3, (await outside.Sessions.LeaveSession("s")).ErrorCode);
        Assert.Equal(1, (await outside.Sessions.QuerySessionObjects("s", "x")).ErrorCode);
        Assert.Equal(2, (await outside.Sessions.SetSessionProperty("k", 1)).ErrorCode);
        Assert.Equal(3, (await outside.Objects.CreateObject("o", false, true, new Dictionary<MessageParam, MessageParam>())).ErrorCode);
        // Object and authority requests from a client outside any session return 8, not the 3 that
        // CreateObject gives.
        Assert.Equal(8, (await outside.Objects.DestroyObjects(["o"])).ErrorCode);
        Assert.Equal(8, (await outside.Objects.RequestObjectsAuthority([new() { SessionObjectId = "o" }])).ErrorCode);
        Assert.Equal(2, (await outside.Behaviours.InitializeBehaviours(new ObjectBehaviourRegisterData { SessionObjectId = "o" })).ErrorCode);
        Assert.Equal(2, (await outside.Forwarder.Forward(new ChatMessage())).ErrorCode);
        // Inside the session, an unknown object id returns 1.
        Assert.Equal(1, (await a.Objects.RequestObjectsAuthority([new() { SessionObjectId = "none" }])).ErrorCode);
    }

    [Fact]
    public async Task Authority_CanBeTaken_AndLeavingClientLosesItAndItsTemporaryObjects()
    {
        var (server, a, b) = await SocketServerTests.SessionWithTwo();
        // The tuple's parts are disposed separately, each with its own await using.
        await using var _ = server; await using var __ = a; await using var ___ = b;
        // The three objects differ only in the first flag: temp gets false and is the one
        // destroyed after a leaves.
        await a.Objects.CreateObject("kept", true, true, new Dictionary<MessageParam, MessageParam>());
        await a.Objects.CreateObject("temp", false, true, new Dictionary<MessageParam, MessageParam>());
        await a.Objects.CreateObject("taken", true, true, new Dictionary<MessageParam, MessageParam>());

        // b takes taken before a leaves, so a's leave does not release it.
        Assert.True((await b.Objects.RequestObjectsAuthority([new() { SessionObjectId = "taken" }])).Success);
        await a.Sessions.LeaveSession("s");

        // b must see kept released when a leaves, while taken stays with b.
        var authority = await b.Next<SessionObjectAuthorityResponse>(r => r.SessionObjectsAuthorityData.Any(d => d.SessionObjectId == "kept"));
        Assert.Equal("", authority.SessionObjectsAuthorityData.Single().Owner);
        var destroyed = await b.Next<DestroySessionObjectResponse>(r => r.DestroySessionObjectsData.Any());
        Assert.Equal("temp", destroyed.DestroySessionObjectsData.Single().SessionObjectId);
        Assert.Equal("b", server.Get<ISessionManager>().GetSessionById("s")!.GetSessionObject("taken")!.AuthorizedClientId);
    }

    [Fact]
    public async Task RemovalTimeout_IsCancelledWhenAClientJoinsAgain()
    {
        await using var server = await TestServer.Start();
        await using var a = await TestClient.Connect(server);
        await a.Sessions.CreateSession("s");
        await a.Sessions.JoinSession("s", "a");

        await a.Sessions.LeaveSession("s");
        await a.Sessions.JoinSession("s", "a");
        // The server runs with SessionRemovalTimeout set to 1 (see TestServer). The 1.5 s wait is
        // long enough for a removal begun by the leave to run if the rejoin had not cancelled it.
        await Task.Delay(1500);

        Assert.NotNull(server.Get<ISessionManager>().GetSessionById("s"));
    }

    [Fact]
    public void SavedMessages_AreReplayedOnlyToTheirTargets_AndNeverToExcludedClients()
    {
        // The arguments are payload, a number, target ids and excluded ids. An empty target list
        // reaches everyone, a listed target matches and an unlisted one does not. An exclusion
        // wins even when the target list is empty.
        Assert.True(new SavedMessage([], 0, [], []).IsMessageTarget("x"));
        Assert.True(new SavedMessage([], 0, ["x"], []).IsMessageTarget("x"));
        Assert.False(new SavedMessage([], 0, ["y"], []).IsMessageTarget("x"));
        Assert.False(new SavedMessage([], 0, [], ["x"]).IsMessageTarget("x"));
    }
}
