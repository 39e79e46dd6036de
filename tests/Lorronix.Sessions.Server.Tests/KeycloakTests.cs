/*
 * Runs the sessions server with identity sign-in turned on, getting bearer tokens from a separate
 * sign-in server that runs in the same process on a loopback port. The constructor starts that
 * server first, reads the address it bound and passes it into the sessions server's settings, so
 * these steps must run in this order. SignIn asks the realm's token endpoint for a password-grant
 * token and returns a sessions-server client that sends it. The tests check that admin routes need
 * the realm role and that identity tokens and locally issued tokens both authenticate.
 */
extern alias keycloak;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lorronix.Sessions.Server.Tests;

/// <summary>The sessions server with Authentication:UseIdentity, against the sign-in stand-in listening on a free port.</summary>
public class KeycloakTests : IDisposable
{
    /// <summary>
    /// The alias picks the Program of the assembly referenced as keycloak, not the sessions
    /// server's own Program.
    /// </summary>
    private readonly WebApplicationFactory<keycloak::Program> _keycloak = new();
    private readonly SessionsServerFactory _factory;
    private readonly string _realm;

    public KeycloakTests()
    {
        // Port 0 lets the operating system choose a free port. Kestrel replaces the in-memory test
        // server so that the sessions server can reach this server over real HTTP.
        _keycloak.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
        _keycloak.StartServer();
        var address = _keycloak.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.Single();
        _realm = $"{address}/realms/lorronix";
        // The sessions server is given the root address, not the realm URL.
        _factory = new(new() { ["Authentication:UseIdentity"] = "true", ["Keycloak:auth-server-url"] = address });
    }

    public void Dispose()
    {
        _factory.Dispose();
        _keycloak.Dispose();
    }

    /// <summary>
    /// Uses a password grant where the password equals the user name. A response without
    /// access_token makes the null-forgiving lookup throw. Each call fetches a fresh token and
    /// builds a new client.
    /// </summary>
    private async Task<HttpClient> SignIn(string user)
    {
        using var http = new HttpClient();
        var response = await http.PostAsync($"{_realm}/protocol/openid-connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "password", ["client_id"] = "lorronix-sessions", ["username"] = user, ["password"] = user,
        }));
        var token = (await response.Content.ReadFromJsonAsync<JsonObject>())!["access_token"]!.GetValue<string>();
        var client = _factory.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        // The same version header that ClientFor adds by default.
        client.DefaultRequestHeaders.Add("X-Lorronix-Version", "1.2.3");
        return client;
    }

    [Fact]
    public async Task AdminSessions_NeedTheRealmRole()
    {
        var admin = await SignIn("admin");
        // The plain user creates the session, so the admin reads a session it does not own.
        var sessionId = await SessionsServerFactory.CreateSession(await SignIn("user"));

        // One real id and one unknown id go in a single request. The unknown id comes back in
        // notFoundSessionIds instead of failing the call.
        var found = await admin.GetFromJsonAsync<JsonObject>($"/admin/sessions?sessionIds={sessionId}&sessionIds=Missing00");
        var refused = await (await SignIn("user")).GetAsync($"/admin/sessions?sessionIds={sessionId}");

        Assert.Equal(sessionId, found!["sessions"]![0]!["sessionId"]!.GetValue<string>());
        Assert.Equal("App", found["sessions"]![0]!["applicationName"]!.GetValue<string>());
        Assert.Equal("Missing00", found["notFoundSessionIds"]![0]!.GetValue<string>());
        Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
        // A query in which every id is missing still answers 200.
        Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync("/admin/sessions?sessionIds=Missing01")).StatusCode);
    }

    [Fact]
    public async Task Identity_ScopesSessionsByTheTokensOrganizationAndStillAcceptsLocalTokens()
    {
        // The organization the session is stored under comes from the user's token, not from the
        // request body.
        var sessionId = await SessionsServerFactory.CreateSession(await SignIn("user"));

        var session = await (await SignIn("admin")).GetFromJsonAsync<JsonObject>($"/api/sessions/{sessionId}");
        // A token from /api/token still authenticates in identity mode. Org-1 holds exactly the
        // one session created above, so the list has one entry.
        var local = await (await _factory.ClientFor("org-1", "someone")).GetFromJsonAsync<JsonArray>("/api/sessions");

        Assert.Equal("org-1", session!["organizationId"]!.GetValue<string>());
        Assert.Equal("4f1c2d3e-0000-4000-8000-000000000002", session["userId"]!.GetValue<string>());
        Assert.Equal(5, session["maxConnections"]!.GetValue<int>());
        Assert.Equal("eu", session["region"]!.GetValue<string>());
        Assert.Single(local!);
    }
}
