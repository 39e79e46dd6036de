/*
 * Tests the sessions server's HTTP API through SessionsServerFactory, which runs the server with
 * the in-memory configuration given here and hands out clients that carry a token for an
 * organization and user. Tests create sessions through the factory, then check listing, lookup,
 * creation, update and deletion across users and organizations. They also check that a create or
 * update that fails to store changes nothing, and that unauthenticated, tampered or out-of-scope
 * requests are refused.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.IdentityModel.JsonWebTokens;
using Xunit;

namespace Lorronix.Sessions.Server.Tests;

public class SessionsApiTests : IDisposable
{
    /// <summary>
    /// Indexed keys build lists: Versions:0 and Versions:1 are two entries, and the second, for
    /// 2.1, has two servers, the first of which uses Grpc transport.
    /// </summary>
    private readonly SessionsServerFactory _factory = new(new()
    {
        ["Services:NetworkingHost:Versions:0:Version"] = "",
        ["Services:NetworkingHost:Versions:0:Servers:0:Urls:0"] = "http://default.test/",
        ["Services:NetworkingHost:Versions:1:Version"] = "2.1",
        ["Services:NetworkingHost:Versions:1:Servers:0:Transport"] = "Grpc",
        ["Services:NetworkingHost:Versions:1:Servers:0:Urls:0"] = "http://grpc.test/",
        ["Services:NetworkingHost:Versions:1:Servers:1:Urls:0"] = "http://v21.test/",
    });

    public void Dispose() => _factory.Dispose();

    [Fact]
    public async Task ServerTime_IsUtcNow()
    {
        var time = await _factory.CreateClient().GetFromJsonAsync<DateTime>("/api/server/time");

        // A one-minute margin on each side absorbs request time and differences in when the clocks
        // are read.
        Assert.InRange(time, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
    }

    [Fact]
    public async Task Token_CarriesOrganizationUserAndSession()
    {
        // The token takes organization, user and session id. The organization appears in
        // organization_data as JSON text, and the session id appears in the SessionId claim.
        var token = new JsonWebToken(await _factory.Token("org-1", "user-1", "S1"));

        Assert.Equal("lorronix-sessions", token.Issuer);
        Assert.Contains("\"id\": \"org-1\"", token.Claims.Single(c => c.Type == "organization_data").Value);
        Assert.Equal("S1", token.Claims.Single(c => c.Type == "SessionId").Value);
    }

    [Fact]
    public async Task GetAll_ListsOnlyTheOrganizationsSessions()
    {
        // A second user's session in the same organization is listed, while the other
        // organization's is not; in this run the later-created session comes first.
        var ours = await SessionsServerFactory.CreateSession(await _factory.ClientFor("org-1", "user-1"));
        var colleagues = await SessionsServerFactory.CreateSession(await _factory.ClientFor("org-1", "user-2"));
        await SessionsServerFactory.CreateSession(await _factory.ClientFor("org-2", "user-3"));

        var sessions = await (await _factory.ClientFor("org-1", "user-1")).GetFromJsonAsync<JsonArray>("/api/sessions");

        Assert.Equal([colleagues, ours], sessions!.Select(s => s!["sessionId"]!.GetValue<string>()));
    }

    [Fact]
    public async Task Get_ReturnsTheStoredSessionOr404()
    {
        var client = await _factory.ClientFor("org-1", "user-1");
        var sessionId = await SessionsServerFactory.CreateSession(client, "MySession01");

        var session = await client.GetFromJsonAsync<JsonObject>($"/api/sessions/{sessionId}");
        var missing = await client.GetAsync("/api/sessions/Nothing00");

        Assert.Equal("MySession01", session!["sessionId"]!.GetValue<string>());
        Assert.Equal("App", session["application"]!["name"]!.GetValue<string>());
        Assert.Equal(1, session["defaultSceneIndex"]!.GetValue<int>());
        Assert.Equal("s2.scene", session["scenes"]![1]!["fileName"]!.GetValue<string>());
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        // A missing id gives 404 with a problem body whose detail names the id.
        Assert.Equal("The session Nothing00 does not exist.", (await missing.Content.ReadFromJsonAsync<JsonObject>())!["detail"]!.GetValue<string>());
    }

    [Fact]
    public async Task Post_PicksTheNetworkingServerByClientVersion()
    {
        // Creates a session with a client that declares the given version, then reads back the
        // networking host the server chose for it.
        async Task<string> HostFor(string version)
        {
            var client = await _factory.ClientFor("org-1", "user-1", version);
            return (await client.GetFromJsonAsync<JsonObject>($"/api/sessions/{await SessionsServerFactory.CreateSession(client)}"))!["networkingHostUrl"]!.GetValue<string>();
        }

        // 2.1.7 falls under the 2.1 entry and gets its non-Grpc server; 2.0.1 matches no listed
        // version and gets the URL of the first entry.
        Assert.Equal("http://v21.test/", await HostFor("2.1.7"));
        Assert.Equal("http://default.test/", await HostFor("2.0.1"));
    }

    [Fact]
    public async Task Post_GeneratesAnIdAndRefusesADuplicate()
    {
        var client = await _factory.ClientFor("org-1", "user-1");
        var generated = await SessionsServerFactory.CreateSession(client);

        // Posting an id that already exists is refused with 400, and so is a body that is not
        // valid JSON.
        var duplicate = await client.PostAsJsonAsync("/api/sessions", new { sessionId = generated, application = new { identifier = "a", name = "b", version = "c" } });

        Assert.Matches("^[A-Za-z]+The[A-Za-z]+[0-9]{2}$", generated);
        Assert.Equal(HttpStatusCode.BadRequest, duplicate.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("/api/sessions", new StringContent("{", System.Text.Encoding.UTF8, "application/json"))).StatusCode);

        // A create that fails to store (a default scene past the scenes) leaves nothing behind.
        Assert.False((await client.PostAsJsonAsync("/api/sessions", new { sessionId = "Bad", application = new { identifier = "a", name = "b", version = "c" },
            scenes = new[] { new { identifier = "s1", fileName = "s1.scene", name = "One", version = "1" } }, defaultSceneIndex = 3 })).IsSuccessStatusCode);
        Assert.Single((await client.GetFromJsonAsync<JsonArray>("/api/sessions"))!);
    }

    [Fact]
    public async Task Put_UpdatesForTheOwnerOnly()
    {
        var owner = await _factory.ClientFor("org-1", "user-1");
        var sessionId = await SessionsServerFactory.CreateSession(owner);
        var update = new { description = "changed", application = new { identifier = "app", name = "App", version = "2.0" } };

        // A user of the same organization who did not create the session gets 403, and the owner
        // gets 204.
        var byOther = await (await _factory.ClientFor("org-1", "user-2")).PutAsJsonAsync($"/api/sessions/{sessionId}", update);
        var byOwner = await owner.PutAsJsonAsync($"/api/sessions/{sessionId}", update);
        var session = await owner.GetFromJsonAsync<JsonObject>($"/api/sessions/{sessionId}");

        Assert.Equal(HttpStatusCode.Forbidden, byOther.StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, byOwner.StatusCode);
        Assert.Equal("changed", session!["description"]!.GetValue<string>());
        Assert.Equal("2.0", session["application"]!["version"]!.GetValue<string>());
        // The update carries no scenes, so after the PUT the session has none.
        Assert.Null(session["scenes"]);

        // An update that fails to store (a default scene past the scenes) keeps the session as it was.
        var failed = await owner.PutAsJsonAsync($"/api/sessions/{sessionId}", new { description = "lost", application = update.application,
            scenes = new[] { new { identifier = "s1", fileName = "s1.scene", name = "One", version = "1" } }, defaultSceneIndex = 3 });
        Assert.False(failed.IsSuccessStatusCode);
        Assert.Equal("changed", (await owner.GetFromJsonAsync<JsonObject>($"/api/sessions/{sessionId}"))!["description"]!.GetValue<string>());
    }

    [Fact]
    public async Task DeleteAll_RemovesOnlyTheUsersSessions()
    {
        var user = await _factory.ClientFor("org-1", "user-1");
        var colleague = await _factory.ClientFor("org-1", "user-2");
        await SessionsServerFactory.CreateSession(user);
        await SessionsServerFactory.CreateSession(user);
        var kept = await SessionsServerFactory.CreateSession(colleague);

        // DELETE on the collection removes only the caller's own sessions; the colleague's session
        // stays.
        var response = await user.DeleteAsync("/api/sessions");
        var sessions = await user.GetFromJsonAsync<JsonArray>("/api/sessions");

        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        Assert.Equal([kept], sessions!.Select(s => s!["sessionId"]!.GetValue<string>()));
    }

    [Fact]
    public async Task AuthFailures_AreRefused()
    {
        var anonymous = _factory.CreateClient();
        var forged = _factory.CreateClient();
        var token = await _factory.Token("org-1", "user-1");
        // Replacing the last four characters changes the token's signature part, so the server
        // answers 401.
        forged.DefaultRequestHeaders.Authorization = new("Bearer", token[..^4] + "AAAA");
        var user = await _factory.ClientFor("org-1", "user-1");
        var sessionId = await SessionsServerFactory.CreateSession(user);

        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("/api/sessions")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await forged.GetAsync("/api/sessions")).StatusCode);
        // The hub's negotiate endpoint also requires authentication.
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.PostAsync("/hub/negotiate?negotiateVersion=1", null)).StatusCode);
        // A regular user token gets 403 from the admin endpoint, and a user of another
        // organization gets 403 when deleting the session.
        Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync($"/admin/sessions?sessionIds={sessionId}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await (await _factory.ClientFor("org-2", "user-1")).DeleteAsync($"/api/sessions/{sessionId}")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("/debug/sessions")).StatusCode);
    }
}
