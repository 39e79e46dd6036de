/*
 * Drives the identity library against the local sign-in server that StandIns starts, covering
 * password and browser login, logout, background token refresh, login failure codes and token
 * validation. Every test starts fresh servers and builds its own provider, so the tokens kept in
 * the IdentityContext option are never shared between tests. The refresh test registers a
 * FakeTimeProvider and moves it with AdvanceUntil until an awaited event fires. FormBrowser plays
 * the login window by posting the credentials to the server's authorization page and returning the
 * redirect it receives.
 */
using System.Net;
using Duende.IdentityModel.OidcClient.Browser;
using Lorronix.Library.Identity.Identity;
using Lorronix.Library.Identity.Keycloak;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Time.Testing;

namespace Lorronix.Library.Identity.Tests;

public class IdentityTests
{
    [Fact]
    public async Task Password_login_gives_claims_roles_and_account_attributes()
    {
        await using var standIns = await StandIns.Start();
        await using var services = standIns.Services();
        var identity = services.GetRequiredService<IIdentityService>();
        // Records every LoggedStateChanged event, so a successful login must raise exactly one
        // event with true.
        var states = new List<bool>();
        identity.LoggedStateChanged += (_, e) => states.Add(e.LoggedIn);

        Assert.Equal(LoginResultCode.Ok, await identity.Login(StandIns.ContentUser, "content", default));

        Assert.Equal([true], states);
        // The role comes from the Users:content:Roles setting given to the sign-in server by
        // KeycloakFactory.
        Assert.True(services.GetRequiredService<IClaimsPrincipalProvider>().ClaimsPrincipal.IsInRole("lorronix-content-manager"));
        // Login stores the access token in the IdentityContext option value, and that stored token
        // is validated here.
        Assert.True(await identity.ValidateToken(services.GetRequiredService<IOptions<IdentityContext>>().Value.AccessToken, default));
        var written = await services.GetRequiredService<IKeycloakClient>().WriteAttributes(new Dictionary<string, string> { ["webdav_loginName"] = "alice" }, default);
        Assert.True(written.IsSuccess);
        // "missing" was never written, so it is left out of the result instead of being mapped to
        // an empty value.
        var attributes = await services.GetRequiredService<IKeycloakClient>().ReadAttributes(["webdav_loginName", "missing"], default);
        Assert.Equal(new Dictionary<string, string> { ["webdav_loginName"] = "alice" }, attributes.Value);
    }

    [Fact]
    public async Task Browser_login_and_logout_end_the_session()
    {
        await using var standIns = await StandIns.Start();
        await using var services = standIns.Services();
        var identity = services.GetRequiredService<IIdentityService>();
        var context = services.GetRequiredService<IOptions<IdentityContext>>().Value;
        // These credentials are posted only when the start URL ends in /auth.
        var browser = new FormBrowser(StandIns.ContentUser, "content");

        Assert.Equal(LoginResultCode.Ok, await identity.Login(browser, default));
        // The refresh token is kept before logout so the same token can be introspected after the
        // session ends.
        var refreshToken = context.RefreshToken;
        Assert.True(identity.IsLoggedIn);
        Assert.True((await services.GetRequiredService<IIdentityClient>().TokenIntrospection(refreshToken, null, default)).Value.IsActive);

        // Logout follows the end-session redirect; the local access token is then cleared and the
        // server reports the saved refresh token inactive, so the server-side session ends as well
        // as the local state.
        Assert.Equal(LogoutResultCode.Ok, await identity.Logout(browser, default));
        Assert.False(identity.IsLoggedIn);
        Assert.Null(context.AccessToken);
        Assert.False((await services.GetRequiredService<IIdentityClient>().TokenIntrospection(refreshToken, null, default)).Value.IsActive);
    }

    [Fact]
    public async Task Access_token_is_refreshed_at_half_its_lifetime_until_the_refresh_token_is_revoked()
    {
        // Registered as the TimeProvider, the fake clock means the refresh scheduling only
        // advances when the test moves it.
        var time = new FakeTimeProvider(DateTimeOffset.UtcNow);
        await using var standIns = await StandIns.Start();
        await using var services = standIns.Services(configure: s => s.AddSingleton<TimeProvider>(time));
        var refreshService = services.GetRequiredService<IRefreshAccessTokenService>();
        var context = services.GetRequiredService<IOptions<IdentityContext>>().Value;
        // The two completion sources turn the refresh events into awaitable tasks, and
        // TrySetResult ignores any later repeats of an event.
        var refreshed = new TaskCompletionSource();
        var failed = new TaskCompletionSource();
        refreshService.OnAccessTokenRefreshed += (_, _) => refreshed.TrySetResult();
        refreshService.OnAccessTokenRefreshFailed += (_, _) => failed.TrySetResult();
        Assert.Equal(LoginResultCode.Ok, await services.GetRequiredService<IIdentityService>().Login(StandIns.ContentUser, "content", default));
        var firstRefreshToken = context.RefreshToken;

        // With the default 300-second token lifetime, half is 150 seconds, so no refresh may
        // happen at 149; the 200 ms real delay gives a refresh that fired too early time to show
        // up.
        time.Advance(TimeSpan.FromSeconds(149));
        await Task.Delay(200);
        Assert.False(refreshed.Task.IsCompleted);
        // Single steps from 149 seconds cross the 150-second mark on the first advance.
        await AdvanceUntil(time, refreshed.Task);

        // Each refresh rotates the refresh token, and the server reports the previous one
        // inactive.
        Assert.NotEqual(firstRefreshToken, context.RefreshToken);
        var identityClient = services.GetRequiredService<IIdentityClient>();
        Assert.False((await identityClient.TokenIntrospection(firstRefreshToken, null, default)).Value.IsActive);
        // Revoking the current refresh token makes the next scheduled refresh fail, which must
        // raise OnAccessTokenRefreshFailed.
        Assert.True((await identityClient.RevokeToken(context.RefreshToken, default)).IsSuccess);
        await AdvanceUntil(time, failed.Task);
    }

    [Fact]
    public async Task Login_failures_are_told_apart_and_leave_the_user_logged_out()
    {
        await using var standIns = await StandIns.Start();
        await using var services = standIns.Services();
        // This second provider points the identity URL at loopback port 9, where the test expects
        // the connection to fail.
        await using var offline = standIns.Services(new() { ["Identity:Url"] = "http://127.0.0.1:9/" });
        var identity = services.GetRequiredService<IIdentityService>();

        Assert.Equal(LoginResultCode.InvalidCredentials, await identity.Login(StandIns.ContentUser, "wrong", default));
        // KeycloakFactory gives newcomer a required UPDATE_PASSWORD action, which login reports as
        // NotFullySetup rather than as invalid credentials.
        Assert.Equal(LoginResultCode.NotFullySetup, await identity.Login("newcomer", "newcomer", default));
        Assert.Equal(LoginResultCode.ConnectionError, await offline.GetRequiredService<IIdentityService>().Login(StandIns.ContentUser, "content", default));
        // None of the failed attempts leaves the main service logged in.
        Assert.False(identity.IsLoggedIn);
    }

    [Fact]
    public async Task Token_validation_rejects_expired_tokens_and_missing_scopes()
    {
        // A 3-second token lifetime lets the token expire while the test is still running.
        await using var standIns = await StandIns.Start(tokenLifetimeSeconds: 3);
        await using var services = standIns.Services();
        // This provider demands the extra scope lorronix-sessions, which a token issued under the
        // default scope does not carry, so validation must reject that token.
        await using var stricter = standIns.Services(new() { ["Identity:Scope"] = "openid profile email lorronix-sessions" });
        Assert.Equal(LoginResultCode.Ok, await services.GetRequiredService<IIdentityService>().Login(StandIns.ContentUser, "content", default));
        var token = services.GetRequiredService<IOptions<IdentityContext>>().Value.AccessToken;

        Assert.True(await services.GetRequiredService<IIdentityService>().ValidateToken(token, default));
        Assert.False(await stricter.GetRequiredService<IIdentityService>().ValidateToken(token, default));
        // Waiting 3.5 seconds goes past the 3-second lifetime.
        await Task.Delay(3500);
        Assert.False(await services.GetRequiredService<IIdentityService>().ValidateToken(token, default));
    }

    /// <summary>
    /// Moves the fake clock one second at a time, with 20 ms of real delay per step so that timer
    /// callbacks and HTTP calls can run, for at most 600 steps (ten minutes of fake time). It then
    /// waits up to five real seconds and throws a TimeoutException if the task still has not
    /// completed.
    /// </summary>
    private static async Task AdvanceUntil(FakeTimeProvider time, Task task)
    {
        for (var i = 0; i < 600 && !task.IsCompleted; i++)
        {
            time.Advance(TimeSpan.FromSeconds(1));
            await Task.Delay(20);
        }

        await task.WaitAsync(TimeSpan.FromSeconds(5));
    }

    /// <summary>What the login window does: signs in on the server's page, or follows the end-session redirect.</summary>
    private sealed class FormBrowser(string userName, string password) : IBrowser
    {
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            // Automatic redirects are turned off so that the 302 response and its Location header
            // can be inspected directly.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var start = new Uri(options.StartUrl);
            // A start URL ending in /auth gets a form POST of its own query parameters plus
            // username and password; any other start URL, such as the end-session URL, is fetched
            // with a GET.
            using var response = start.AbsolutePath.EndsWith("/auth", StringComparison.Ordinal)
                ? await http.PostAsync(start, new FormUrlEncodedContent(QueryHelpers.ParseQuery(start.Query)
                    .Select(q => KeyValuePair.Create(q.Key, q.Value.ToString()))
                    .Append(KeyValuePair.Create("username", userName))
                    .Append(KeyValuePair.Create("password", password))), cancellationToken)
                : await http.GetAsync(start, cancellationToken);
            var location = response.Headers.Location?.ToString();
            // Only a 302 whose Location begins with the expected end URL counts as success, and
            // that Location becomes the response the OIDC client parses; anything else returns
            // UnknownError with the status code name.
            return response.StatusCode == HttpStatusCode.Redirect && location!.StartsWith(options.EndUrl, StringComparison.Ordinal)
                ? new BrowserResult { ResultType = BrowserResultType.Success, Response = location }
                : new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = response.StatusCode.ToString() };
        }
    }
}
