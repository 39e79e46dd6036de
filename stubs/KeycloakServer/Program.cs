// Plain stand-in for the Keycloak sign-in server (not available here). It serves one realm from
// its own settings ("Realm", "Users"): OpenID discovery, the signing keys and a token endpoint that
// issues RS256-signed JWTs with realm_access roles and organization_data for the configured users.
// Each endpoint is one Map call on the realm group; those the identity library uses (refresh,
// browser login, revocation, introspection, end session, userinfo, account) are in RealmSessions.cs.
using KeycloakServer;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSingleton<Realm>();

var app = builder.Build();
var realm = app.MapGroup("/realms/{realm}").AddEndpointFilter(async (context, next) =>
    string.Equals((string?)context.HttpContext.GetRouteValue("realm"), context.HttpContext.RequestServices.GetRequiredService<Realm>().Name, StringComparison.Ordinal)
        ? await next(context)
        : Results.NotFound(new { error = "Realm does not exist" }));

realm.MapGet("/.well-known/openid-configuration", (Realm r, HttpRequest request) => r.Discovery(request));
realm.MapGet("/protocol/openid-connect/certs", (Realm r) => r.Keys());
realm.MapPost("/protocol/openid-connect/token", (Realm r, HttpRequest request, IFormCollection form) => r.Token(request, form)).DisableAntiforgery();
realm.MapSessionEndpoints();

app.Run();

public partial class Program;
