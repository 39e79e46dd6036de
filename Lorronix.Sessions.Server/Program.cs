/*
 * Top-level startup of the sessions server. A bootstrap console logger covers startup, then
 * services are registered, the app is built, audit logging is set up, middleware and endpoints are
 * mapped and the app runs. Keycloak authentication and the debug services are added only when
 * configuration turns them on, and the database provider is picked from the options.
 */
using System.Security.Claims;
using Lorronix.Sessions.Persistence.Model;
using Lorronix.Sessions.Server.Communication.Middlewares;
using Lorronix.Sessions.Server.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Audit.Core;
using Quartz;
using Serilog;

Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateBootstrapLogger();

var builder = WebApplication.CreateBuilder(args);
var configuration = builder.Configuration;
var services = builder.Services;

// Default logging providers are cleared before the Serilog setup below.
builder.Logging.ClearProviders();
services.AddLorronixSerilog();
builder.AddLorronixTelemetry();
services.AddVersionProvider();
services.AddWebProxyService();
services.AddSerialization();
services.AddHttpContextAccessor();
services.AddHubCallerContextAccessor();
services.AddLorronixExceptionHandler();
services.AddLorronixProblemDetails();
services.AddControllers();

services.AddLorronixSessions();
services.AddSessionsAnalytics();
services.AddSessionsLogEnricher();
services.AddDatabaseConfiguration(configuration);
services.AddSessionsDatabase((serviceProvider, options) =>
{
    var database = serviceProvider.GetRequiredService<IOptions<DatabaseOptions>>().Value;
    // Any provider other than PostgreSql, including an unset one, falls to SQLite with the same
    // connection string; the discard only drops the returned builder.
    _ = database.Provider == DatabaseOptions.ProviderType.PostgreSql
        ? options.UseNpgsql(database.ConnectionString)
        : options.UseSqlite(database.ConnectionString);
});

services.AddLorronixSessionsTokenConfiguration(configuration);
services.AddLorronixAuthentication(configuration);
// A missing Authentication section or UseIdentity value leaves Keycloak off.
var useIdentity = configuration.GetSection("Authentication").Get<AuthenticationOptions>()?.UseIdentity ?? false;
if (useIdentity)
{
    services.AddLorronixKeycloakAuthentication(configuration);
    services.AddLorronixKeycloakAuthorization(configuration);
}
services.AddAuthorization();
var debugEnabled = configuration.IsDebugEnabled();
// The debug services here and the debug endpoints mapped below share this one flag, so they appear
// together.
if (debugEnabled)
{
    services.AddLorronixSessionsDebug(configuration);
}

services.AddSignalR(configuration, builder.Environment);
services.AddNetworkingHostConfiguration(configuration);
services.AddLorronixSessionsInactivityConfiguration(configuration);
services.AddLorronixSessionsInactivity();
services.AddQuartzHostedService();
services.AddLorronixSessionsOpenApiDocuments();

var app = builder.Build();

// Audit.NET writes each saved change into the context's AuditLogs table.
var httpContextAccessor = app.Services.GetRequiredService<IHttpContextAccessor>();
// The accessor is read as each audit entry is written, so outside an HTTP request the organization
// and user ids are empty strings.
Audit.Core.Configuration.Setup().UseEntityFramework(ef => ef
    .AuditTypeMapper(_ => typeof(AuditLog))
    .AuditEntityAction<AuditLog>((_, entry, auditLog) =>
    {
        var user = httpContextAccessor.HttpContext?.User;
        auditLog.OrganizationId = user?.GetOrganizationId() ?? string.Empty;
        auditLog.UserId = user?.GetUserId() ?? string.Empty;
        auditLog.DateTime = DateTime.UtcNow;
        auditLog.Data = entry.ToJson();
    })
    .IgnoreMatchedProperties(true));

app.UseExceptionHandler();
app.UseWebSockets();
// Authentication and authorization run before the sessions WebSocket middleware, so its requests
// already carry a user.
app.UseAuthentication();
app.UseAuthorization();
app.UseLorronixSessionsTelemetry();
app.UseMiddleware<SessionsWebSocketMiddleware>();

app.MapControllers();
app.MapLorronixSessionsHub("/hub");
app.MapLorronixAdminSessions();
if (debugEnabled)
{
    app.MapLorronixDebugSessions();
}
app.MapOpenApi();

app.Run();

public partial class Program;
