// Part of the Keycloak stand-in (written for the identity library): refresh and authorization-code
// grants (browser login with PKCE), revocation, introspection, end session, userinfo, realm info and
// the account API that keeps user attributes. Sessions, codes and attributes are kept in memory.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace KeycloakServer;

public sealed partial class Realm
{
    private sealed record Session(string UserName, string ClientId);

    private sealed record AuthorizationCode(string UserName, string ClientId, string RedirectUri, string? Nonce, string? CodeChallenge);

    private readonly ConcurrentDictionary<string, Session> _refreshTokens = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, AuthorizationCode> _codes = new(StringComparer.Ordinal);
    private readonly ConcurrentDictionary<string, JsonObject> _attributes = new(StringComparer.Ordinal);

    /// <summary>A signed refresh token, as Keycloak's (typ "Refresh", the granted scopes, a session lifetime).</summary>
    private string NewRefreshToken(HttpRequest request, string userName, string clientId)
    {
        var now = DateTime.UtcNow;
        var refreshToken = _handler.CreateToken(new SecurityTokenDescriptor
        {
            Issuer = Issuer(request),
            Audience = Issuer(request),
            IssuedAt = now,
            NotBefore = now,
            Expires = now.AddMinutes(30),
            Claims = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                ["sub"] = _users[userName].Id, ["typ"] = "Refresh", ["azp"] = clientId, ["scope"] = "openid profile email",
                ["jti"] = Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(16)),
            },
            SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.RsaSha256),
        });
        _refreshTokens[refreshToken] = new Session(userName, clientId);
        return refreshToken;
    }

    private string CreateIdToken(HttpRequest request, string userName, RealmUser user, string clientId, string? nonce)
    {
        var claims = new Dictionary<string, object>(StringComparer.Ordinal) { ["sub"] = user.Id, ["preferred_username"] = userName };
        if (nonce is not null) claims["nonce"] = nonce;
        var now = DateTime.UtcNow;
        return _handler.CreateToken(new SecurityTokenDescriptor
        {
            Issuer = Issuer(request),
            Audience = clientId,
            IssuedAt = now,
            NotBefore = now,
            Expires = now.AddSeconds(_tokenLifetime),
            Claims = claims,
            SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.RsaSha256),
        });
    }

    private IResult Issue(HttpRequest request, string userName, string clientId, string? nonce) => Results.Json(new Dictionary<string, object>
    {
        ["access_token"] = CreateAccessToken(request, userName, _users[userName], clientId),
        ["id_token"] = CreateIdToken(request, userName, _users[userName], clientId, nonce),
        ["refresh_token"] = NewRefreshToken(request, userName, clientId),
        ["expires_in"] = _tokenLifetime,
        ["token_type"] = "Bearer",
        ["scope"] = "openid profile email",
    });

    private IResult OtherGrant(HttpRequest request, IFormCollection form)
    {
        switch (form["grant_type"].ToString())
        {
            // The session is looked up by the exact token string, with no check of signature,
            // expiry or client_id, and it is removed on use, whereas Keycloak rejects expired
            // refresh tokens and by default keeps the old one valid.
            case "refresh_token":
                // A refresh token is used once: the answer carries a new one.
                return _refreshTokens.TryRemove(form["refresh_token"].ToString(), out var session)
                    ? Issue(request, session.UserName, session.ClientId, null)
                    : Error("invalid_grant", "Token is not active", StatusCodes.Status400BadRequest);
            case "authorization_code":
                // Only an S256 challenge is checked, whatever code_challenge_method was sent, and
                // codes never expire, whereas Keycloak also accepts plain and lets a code expire
                // after a short lifespan.
                if (!_codes.TryRemove(form["code"].ToString(), out var code) || code.RedirectUri != form["redirect_uri"]
                    || (code.CodeChallenge is not null && code.CodeChallenge != Base64UrlEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString())))))
                    return Error("invalid_grant", "Code not valid", StatusCodes.Status400BadRequest);
                return Issue(request, code.UserName, code.ClientId, code.Nonce);
            default:
                return Error("unsupported_grant_type", "Unsupported grant_type", StatusCodes.Status400BadRequest);
        }
    }

    /// <summary>The user of a valid, unexpired access token of this realm, or null.</summary>
    private async Task<string?> Authenticate(HttpRequest request, string? token = null)
    {
        token ??= request.Headers.Authorization.ToString() is var header && header.StartsWith("Bearer ", StringComparison.Ordinal) ? header[7..] : null;
        if (token is null) return null;
        var result = await _handler.ValidateTokenAsync(token, new TokenValidationParameters
        {
            ValidIssuer = Issuer(request),
            ValidateAudience = false,
            IssuerSigningKey = _key,
            ClockSkew = TimeSpan.Zero,
        });
        return result.IsValid && result.Claims.TryGetValue("preferred_username", out var name) && _users.ContainsKey((string)name) ? (string)name : null;
    }

    /// <summary>
    /// Keycloak's realm info also carries the realm's public_key, which is left out here.
    /// </summary>
    internal IResult RealmInfo(HttpRequest request) => Results.Json(new Dictionary<string, object>
    {
        ["realm"] = Name,
        ["token-service"] = Issuer(request) + "/protocol/openid-connect",
        ["account-service"] = Issuer(request) + "/account",
        ["tokens-not-before"] = 0,
    });

    internal IResult LoginPage(HttpRequest request) => Results.Content(
        $"<form method=\"post\">{string.Concat(request.Query.Select(q => $"<input type=\"hidden\" name=\"{q.Key}\" value=\"{System.Net.WebUtility.HtmlEncode(q.Value.ToString())}\"/>"))}" +
        "<input name=\"username\"/><input name=\"password\" type=\"password\"/><button>Sign in</button></form>", "text/html");

    /// <summary>
    /// Pending RequiredActions are not checked, and client_id and redirect_uri are taken as posted,
    /// whereas Keycloak first asks for the actions and only redirects to URIs registered for the
    /// client.
    /// </summary>
    internal IResult Login(IFormCollection form)
    {
        var userName = form["username"].ToString();
        if (!_users.TryGetValue(userName, out var user) || user.Password != form["password"])
            return Results.Content("Invalid username or password.", "text/html", statusCode: StatusCodes.Status401Unauthorized);
        var code = Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));
        _codes[code] = new AuthorizationCode(userName, form["client_id"].ToString(), form["redirect_uri"].ToString(),
            form["nonce"].FirstOrDefault(), form["code_challenge"].FirstOrDefault());
        return Results.Redirect($"{form["redirect_uri"]}?code={code}&state={Uri.EscapeDataString(form["state"].ToString())}");
    }

    internal async Task<IResult> EndSession(HttpRequest request)
    {
        // The id token hint names the user whose sessions end; it may be expired.
        var hint = request.Query["id_token_hint"].ToString();
        // The hint is read without verifying its signature, while Keycloak validates it.
        var userName = hint.Length > 0 ? (string?)new JsonWebToken(hint).GetPayloadValue<string>("preferred_username") : await Authenticate(request);
        foreach (var token in _refreshTokens.Where(t => t.Value.UserName == userName).Select(t => t.Key))
            _refreshTokens.TryRemove(token, out _);
        var redirect = request.Query["post_logout_redirect_uri"].ToString();
        return redirect.Length > 0
            ? Results.Redirect(redirect + (request.Query.ContainsKey("state") ? $"?state={Uri.EscapeDataString(request.Query["state"].ToString())}" : ""))
            : Results.Content("You are logged out.", "text/html");
    }

    internal IResult Revoke(IFormCollection form)
    {
        _refreshTokens.TryRemove(form["token"].ToString(), out _);
        return Results.Ok();
    }

    /// <summary>
    /// Only the active flag is answered and no client authentication is asked for, whereas Keycloak
    /// also returns the token's claims and requires the calling client to authenticate.
    /// </summary>
    internal async Task<IResult> Introspect(HttpRequest request, IFormCollection form)
    {
        var token = form["token"].ToString();
        var active = _refreshTokens.ContainsKey(token) || await Authenticate(request, token) is not null;
        return Results.Json(new { active });
    }

    internal async Task<IResult> UserInfo(HttpRequest request) =>
        await Authenticate(request) is { } userName
            ? Results.Json(new { sub = _users[userName].Id, preferred_username = userName, given_name = _users[userName].FirstName, family_name = _users[userName].LastName, email = _users[userName].Email })
            : Results.Unauthorized();

    internal async Task<IResult> Account(HttpRequest request)
    {
        if (await Authenticate(request) is not { } userName)
            return Results.Unauthorized();

        var attributes = _attributes.GetOrAdd(userName, _ => new JsonObject());
        // A post keeps only the attributes, while Keycloak's account API also updates firstName,
        // lastName and email from it.
        if (HttpMethods.IsPost(request.Method))
        {
            // As on the real account API, the posted representation's attributes replace the stored ones.
            var posted = await JsonNode.ParseAsync(request.Body);
            _attributes[userName] = posted?["attributes"]?.AsObject().DeepClone().AsObject() ?? new JsonObject();
            return Results.NoContent();
        }

        var user = _users[userName];
        return Results.Content(new JsonObject
        {
            ["id"] = user.Id,
            ["username"] = userName,
            ["firstName"] = user.FirstName,
            ["lastName"] = user.LastName,
            ["email"] = user.Email,
            ["emailVerified"] = user.Email is not null,
            ["attributes"] = attributes.DeepClone(),
        }.ToJsonString(), "application/json");
    }
}

public static class RealmSessionEndpoints
{
    public static void MapSessionEndpoints(this RouteGroupBuilder realm)
    {
        realm.MapGet("", (Realm r, HttpRequest request) => r.RealmInfo(request));
        realm.MapGet("/protocol/openid-connect/auth", (Realm r, HttpRequest request) => r.LoginPage(request));
        realm.MapPost("/protocol/openid-connect/auth", (Realm r, IFormCollection form) => r.Login(form)).DisableAntiforgery();
        realm.MapGet("/protocol/openid-connect/logout", (Realm r, HttpRequest request) => r.EndSession(request));
        realm.MapPost("/protocol/openid-connect/revoke", (Realm r, IFormCollection form) => r.Revoke(form)).DisableAntiforgery();
        realm.MapPost("/protocol/openid-connect/token/introspect", (Realm r, HttpRequest request, IFormCollection form) => r.Introspect(request, form)).DisableAntiforgery();
        realm.MapGet("/protocol/openid-connect/userinfo", (Realm r, HttpRequest request) => r.UserInfo(request));
        realm.MapGet("/account", (Realm r, HttpRequest request) => r.Account(request));
        realm.MapPost("/account", (Realm r, HttpRequest request) => r.Account(request));
    }
}
