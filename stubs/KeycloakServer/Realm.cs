// Part of the Keycloak stand-in: the realm, its signing key and its users, read from settings.
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace KeycloakServer;

public sealed class RealmUser
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public string Password { get; set; } = "";
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Email { get; set; }
    public string[] Roles { get; set; } = [];
    /// <summary>Organization alias to attributes; "id" is the organization id, the others become one-value arrays.</summary>
    public Dictionary<string, Dictionary<string, string>> Organizations { get; set; } = new();
    /// <summary>Further token claims, e.g. max_concurrent_connections.</summary>
    public Dictionary<string, string> Claims { get; set; } = new();
    /// <summary>Actions still owed by the user (e.g. UPDATE_PASSWORD): while any is left, sign-in is refused.</summary>
    public string[] RequiredActions { get; set; } = [];
}

public sealed partial class Realm
{
    private readonly JsonWebTokenHandler _handler = new();
    /// <summary>
    /// A new RSA key with a random key id is made for each Realm instance, so tokens signed before
    /// a restart no longer verify, unlike Keycloak, which keeps realm keys across restarts.
    /// </summary>
    private readonly RsaSecurityKey _key = new(RSA.Create(2048)) { KeyId = Guid.NewGuid().ToString("N") };
    private readonly Dictionary<string, RealmUser> _users;
    private readonly int _tokenLifetime;

    public Realm(IConfiguration configuration)
    {
        Name = configuration["Realm"] ?? "lorronix";
        _users = configuration.GetSection("Users").Get<Dictionary<string, RealmUser>>() ?? new();
        _tokenLifetime = configuration.GetValue("TokenLifetimeSeconds", 300);
    }

    public string Name { get; }

    public string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}{request.PathBase}/realms/{Name}";

    public IResult Discovery(HttpRequest request)
    {
        var issuer = Issuer(request);
        var endpoints = $"{issuer}/protocol/openid-connect";
        return Results.Json(new Dictionary<string, object>
        {
            ["issuer"] = issuer,
            ["authorization_endpoint"] = $"{endpoints}/auth",
            ["token_endpoint"] = $"{endpoints}/token",
            ["jwks_uri"] = $"{endpoints}/certs",
            ["userinfo_endpoint"] = $"{endpoints}/userinfo",
            ["revocation_endpoint"] = $"{endpoints}/revoke",
            ["introspection_endpoint"] = $"{endpoints}/token/introspect",
            ["end_session_endpoint"] = $"{endpoints}/logout",
            ["grant_types_supported"] = new[] { "password", "refresh_token", "authorization_code" },
            ["response_types_supported"] = new[] { "code" },
            ["code_challenge_methods_supported"] = new[] { "S256" },
            ["subject_types_supported"] = new[] { "public" },
            ["id_token_signing_alg_values_supported"] = new[] { SecurityAlgorithms.RsaSha256 },
        });
    }

    public IResult Keys()
    {
        var jwk = JsonWebKeyConverter.ConvertFromRSASecurityKey(_key);
        // Only the bare key is published, without the certificate chain (x5c) that Keycloak's
        // certs endpoint also lists.
        return Results.Json(new { keys = new[] { new { kid = jwk.Kid, kty = jwk.Kty, alg = SecurityAlgorithms.RsaSha256, use = "sig", n = jwk.N, e = jwk.E } } });
    }

    public IResult Token(HttpRequest request, IFormCollection form)
    {
        if (form["grant_type"] != "password")
            return OtherGrant(request, form);

        string userName = form["username"].ToString();
        if (!_users.TryGetValue(userName, out var user) || user.Password != form["password"])
            return Error("invalid_grant", "Invalid user credentials", StatusCodes.Status401Unauthorized);
        if (user.RequiredActions.Length > 0)
            return Error("invalid_grant", "Account is not fully set up", StatusCodes.Status400BadRequest);

        // The client_id is copied into azp and the audience without any check, while Keycloak
        // refuses a client the realm does not know.
        return Issue(request, userName, form["client_id"].ToString(), null);
    }

    private string CreateAccessToken(HttpRequest request, string userName, RealmUser user, string clientId)
    {
        // No jti or sid claim is added, though Keycloak's access tokens carry both.
        var claims = new Dictionary<string, object>(StringComparer.Ordinal)
        {
            ["sub"] = user.Id,
            ["typ"] = "Bearer",
            ["scope"] = "openid profile email",
            ["azp"] = clientId,
            ["preferred_username"] = userName,
            ["realm_access"] = new Dictionary<string, object> { ["roles"] = user.Roles },
        };
        if (user.FirstName is not null) claims["given_name"] = user.FirstName;
        if (user.LastName is not null) claims["family_name"] = user.LastName;
        if (user.Email is not null) claims["email"] = user.Email;
        if (user.Organizations.Count > 0)
        {
            // organization_data: alias -> { "id": id, attribute: [value] }, as the organization mapper writes it.
            claims["organization_data"] = JsonSerializer.SerializeToElement(user.Organizations.ToDictionary(
                o => o.Key,
                o => o.Value.ToDictionary(a => a.Key, a => a.Key == "id" ? (object)a.Value : new[] { a.Value })));
        }
        foreach (var (name, value) in user.Claims)
            claims[name] = value;

        var now = DateTime.UtcNow;
        return _handler.CreateToken(new SecurityTokenDescriptor
        {
            Issuer = Issuer(request),
            Audience = string.IsNullOrEmpty(clientId) ? "account" : clientId,
            IssuedAt = now,
            NotBefore = now,
            Expires = now.AddSeconds(_tokenLifetime),
            Claims = claims,
            SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.RsaSha256),
        });
    }

    private static IResult Error(string error, string description, int statusCode) =>
        Results.Json(new { error, error_description = description }, statusCode: statusCode);
}
