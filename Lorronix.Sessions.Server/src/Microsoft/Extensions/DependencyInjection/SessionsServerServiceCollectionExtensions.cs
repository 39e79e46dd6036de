/*
 * Extension methods that register the sessions server's services, options and authentication with
 * dependency injection. Most option types follow one pattern: bind a configuration section,
 * register its validator, and validate at host start so bad settings stop startup instead of
 * failing on first use. Authentication is layered: a Basic scheme checks the Debug credentials, a
 * JWT scheme validates tokens signed with a symmetric key from the Token section, and a Keycloak
 * scheme named "Bearer" reads each token's issuer to keep the request or forward it to the Token
 * scheme. Two OpenAPI documents split the endpoints by whether their name starts with "Admin".
 */
using Keycloak.AuthServices.Authentication;
using Keycloak.AuthServices.Authorization;
using Keycloak.AuthServices.Common;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.OpenApi;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Diagnostics.Enrichment;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Net.Http.Headers;
using Microsoft.OpenApi;
using Quartz;
using Lorronix.Library.Services.Communication;
using Lorronix.Library.Services.Communication.WebSockets;
using Lorronix.Library.Services.OpenApi;
using Lorronix.Library.Services.SignalR;
using Lorronix.Library.Services.Sessions;
using idunno.Authentication.Basic;
using Lorronix.Sessions.Core;
using Lorronix.Sessions.Persistence;
using Lorronix.Sessions.Server.Analytics;
using Lorronix.Sessions.Server.Auth;
using Lorronix.Sessions.Server.Communication;
using Lorronix.Sessions.Server.Configuration;
using Lorronix.Sessions.Server.DAL;
using Lorronix.Sessions.Server.Inactivity;
using Lorronix.Sessions.Server.Localization;
using Lorronix.Sessions.Server.Mappers.Admin;
using System.Net;
using System.Security.Claims;
using System.Text;
using Lorronix.Sessions.Server.Networking;
using Lorronix.Sessions.Server.Persistence;
using Lorronix.Sessions.Server.Sessions.Services.Admin;
using Lorronix.Sessions.Server.Telemetry.Enrichers;
using Lorronix.Library.Services.Communication.SignalR;
using Lorronix.Library.Core.Extensions;

namespace Microsoft.Extensions.DependencyInjection;

public static class SessionsServerServiceCollectionExtensions
{
    /// <summary>
    /// Shared by every request that passes through the forward selector in
    /// ConfigureJwtBearerOptions; it only parses tokens to read their issuer and never checks
    /// signatures.
    /// </summary>
    private static readonly JsonWebTokenHandler s_jsonWebTokenHandler = new();

    /// <summary>
    /// Registers the core session services. Hosted services start in registration order, so
    /// DataInitializationHostedService starts before the NetworkingServerUrlProviderHostedService
    /// added by AddNetworkServerUrlProvider.
    /// </summary>
    public static void AddLorronixSessions(this IServiceCollection services)
    {
        services.AddHostedService<DataInitializationHostedService>();

        services.AddLorronixStringLocalizer();

        services.AddSessionIdProvider();

        services.AddNetworkServerUrlProvider();

        services.AddSessionDataManager();

        services.AddAvailableSessionIdProvider();

        services.AddConnectionMap();

        services.AddConnectionHandler();

        services.AddServerMessageSenderService();

        services.AddScoped<IApplicationService, ApplicationService>();

        services.AddScoped<ISessionService, SessionService>();

        services.AddMappers();
    }

    public static void AddSessionsAnalytics(this IServiceCollection services)
    {
        services.AddSingleton<IAnalyticsService, AnalyticsService>();
    }

    /// <summary>
    /// Registers a pooled factory for SessionsDbContext that keeps up to 1024 instances, plus a
    /// scoped SessionsDbContext drawn from it, so code can inject either the factory or the
    /// context. The callback receives the service provider, so it can read registered options while
    /// building the context options.
    /// </summary>
    public static void AddSessionsDatabase(
        this IServiceCollection services,
        Action<IServiceProvider, DbContextOptionsBuilder> callback)
    {
        services.AddPooledDbContextFactory<SessionsDbContext>(
            callback,
            poolSize: 1024);

        // Each scope gets its own context from the pool; when the scope disposes it, the instance
        // goes back to the pool rather than being discarded.
        services.AddScoped<SessionsDbContext>(provider =>
            provider.GetRequiredService<IDbContextFactory<SessionsDbContext>>().CreateDbContext()
        );
    }

    // Configuration
    #region Configuration

    public static void AddDatabaseConfiguration(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        // Binds the Database section; ValidateDatabaseOptions runs at host start, so invalid
        // settings stop startup.
        services.Configure<DatabaseOptions>(
            configuration.GetSection("Database"));

        services.AddSingleton<
            IValidateOptions<DatabaseOptions>,
            ValidateDatabaseOptions>();

        services.AddOptionsWithValidateOnStart<DatabaseOptions, ValidateDatabaseOptions>();
    }

    /// <summary>
    /// Adds a Basic scheme whose only accepted credentials are the Debug section's UserName and
    /// Password. AddAuthentication() here sets no default scheme.
    /// </summary>
    public static void AddLorronixSessionsDebug(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.Configure<DebugOptions>(
            configuration.GetSection("Debug"));

        // DebugOptions are resolved from DI when the Basic options are built rather than read
        // here, so the bound Debug section at runtime decides the check.
        services.AddSingleton<IConfigureOptions<BasicAuthenticationOptions>>(serviceProvider =>
        {
            var debugOptions = serviceProvider
                .GetRequiredService<IOptions<DebugOptions>>()
                .Value;

            // Named "Basic" to match the scheme name AddBasic() registers below; a different name
            // would leave this configuration unused.
            return new ConfigureNamedOptions<BasicAuthenticationOptions>(
                "Basic",
                options =>
                {
                    // Whether the handler accepts Basic credentials over plain HTTP comes from
                    // DebugOptions.
                    options.AllowInsecureProtocol = debugOptions.AllowInsecureProtocol;
                    options.Realm = "Lorronix";
                    options.Events = new BasicAuthenticationEvents
                    {
                        OnValidateCredentials = context =>
                        {
                            // Both comparisons are ordinal and case-sensitive, so user "Admin"
                            // does not match a configured "admin". On a mismatch Success is never
                            // called and the handler finishes without a principal.
                            if (context.Username.Equals(debugOptions.UserName, StringComparison.Ordinal) &&
                                context.Password.Equals(debugOptions.Password, StringComparison.Ordinal))
                            {
                                // The user name serves as both the name identifier and the name
                                // claim, issued under the scheme's ClaimsIssuer.
                                var claims = new[]
                                {
                                    new Claim(ClaimTypes.NameIdentifier, context.Username, ClaimValueTypes.String, context.Options.ClaimsIssuer),
                                    new Claim(ClaimTypes.Name, context.Username, ClaimValueTypes.String, context.Options.ClaimsIssuer),
                                };

                                context.Principal = new ClaimsPrincipal(
                                    new ClaimsIdentity(claims, context.Scheme.Name));

                                context.Success();
                            }

                            return Task.CompletedTask;
                        },
                    };
                });
        });

        services.AddAuthentication().AddBasic();
    }

    public static void AddLorronixSessionsOpenApiDocuments(this IServiceCollection services)
    {
        // The public "sessions" document takes every endpoint whose name does not start with
        // "Admin", and "sessions_admin" below takes the rest, so each named endpoint appears in
        // exactly one document.
        services.AddOpenApi("sessions", options =>
        {
            options.ShouldInclude = apiDescription =>
            {
                var endpointName = apiDescription.ActionDescriptor
                    .EndpointMetadata
                    .OfType<IEndpointNameMetadata>()
                    .FirstOrDefault()
                    ?.EndpointName;

                // An endpoint without a name makes document generation throw with its display
                // name, so every endpoint must be given a name before either document can be
                // built.
                if (endpointName is null)
                    throw new InvalidOperationException(
                        $"The following endpoint has no name: {apiDescription.ActionDescriptor.DisplayName}");

                // Ordinal prefix test: "AdminListSessions" is left out here, while
                // "adminListSessions" and "GetAdminStats" stay in this document.
                return !endpointName.StartsWith("Admin", StringComparison.Ordinal);
            };

            options.AddDocumentTransformer((document, _, _) =>
            {
                document.Info = new OpenApiInfo
                {
                    Title = "Lorronix Session Service API",
                    Version = "v1",
                    Description = "API for Lorronix Sessions Service.",
                    Contact = new OpenApiContact
                    {
                        Name = "Lorronix"
                    }
                };

                // Leaves a non-null server list for the transformers registered after this one,
                // such as ProxyServerTransformer.
                document.Servers ??= [];

                return Task.CompletedTask;
            })
            .AddDocumentTransformer<BearerSecuritySchemeTransformer>()
            .AddDocumentTransformer<ProxyServerTransformer>();
        });

        services.AddOpenApi("sessions_admin", options =>
        {
            options.ShouldInclude = apiDescription =>
            {
                var endpointName = apiDescription.ActionDescriptor
                    .EndpointMetadata
                    .OfType<IEndpointNameMetadata>()
                    .FirstOrDefault()
                    ?.EndpointName;

                if (endpointName is null)
                    throw new InvalidOperationException(
                        $"The following endpoint has no name: {apiDescription.ActionDescriptor.DisplayName}");

                // Mirror of the public filter: only names starting with "Admin", case-sensitive,
                // land in the admin document.
                return endpointName.StartsWith("Admin", StringComparison.Ordinal);
            };

            // Same metadata and transformer chain as the public document; only the title differs.
            options.AddDocumentTransformer((document, _, _) =>
            {
                document.Info = new OpenApiInfo
                {
                    Title = "Lorronix Session Service Admin API",
                    Version = "v1",
                    Description = "API for Lorronix Sessions Service.",
                    Contact = new OpenApiContact
                    {
                        Name = "Lorronix"
                    }
                };

                document.Servers ??= [];

                return Task.CompletedTask;
            })
            .AddDocumentTransformer<BearerSecuritySchemeTransformer>()
            .AddDocumentTransformer<ProxyServerTransformer>();
        });
    }

    /// <summary>
    /// Schedules InactiveSessionChecker with Quartz. The cron expression is read from
    /// SessionInactivityOptions when the trigger is configured, so it comes from the Inactivity
    /// section bound by AddLorronixSessionsInactivityConfiguration.
    /// </summary>
    public static void AddLorronixSessionsInactivity(this IServiceCollection services)
    {
        services.AddQuartz(configurator =>
        {
            configurator.ScheduleJob<InactiveSessionChecker>(
                (serviceProvider, trigger) =>
                {
                    var options = serviceProvider
                        .GetRequiredService<IOptions<SessionInactivityOptions>>()
                        .Value;

                    trigger.WithCronSchedule(options.InactiveSessionCheckCron);
                });
        });
    }

    public static void AddLorronixSessionsInactivityConfiguration(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        // Binds the Inactivity section and validates it at host start, as for the other option
        // types.
        services.Configure<SessionInactivityOptions>(
            configuration.GetSection("Inactivity"));

        services.AddSingleton<
            IValidateOptions<SessionInactivityOptions>,
            ValidateSessionInactivityOptions>();

        services.AddOptionsWithValidateOnStart<SessionInactivityOptions, ValidateSessionInactivityOptions>();
    }

    /// <summary>
    /// Besides binding and validating the Token section at start, registers the token provider per
    /// scope; AddLorronixAuthentication and ConfigureJwtBearerOptions read this same section.
    /// </summary>
    public static void AddLorronixSessionsTokenConfiguration(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.AddScoped<ITokenProviderService, TokenProviderService>();

        services.Configure<TokenConfiguration>(
            configuration.GetSection("Token"));

        services.AddSingleton<
            IValidateOptions<TokenConfiguration>,
            ValidateTokenConfiguration>();

        services.AddOptionsWithValidateOnStart<TokenConfiguration, ValidateTokenConfiguration>();
    }

    /// <summary>
    /// Reads the SignalR section twice: once through the options system, validated at host start,
    /// and once directly, because the hub options below are set while services are still being
    /// registered.
    /// </summary>
    public static void AddSignalR(
        this IServiceCollection services,
        IConfiguration configuration,
        IHostEnvironment hostEnvironment)
    {
        services.Configure<SignalRConfiguration>(
            configuration.GetSection("SignalR"));

        services.AddSingleton<
            IValidateOptions<SignalRConfiguration>,
            ValidateSignalRConfiguration>();

        services.AddOptionsWithValidateOnStart<SignalRConfiguration, ValidateSignalRConfiguration>();

        SignalRConfiguration signalROptions = configuration.GetSection("SignalR").Get<SignalRConfiguration>();

        services.AddSignalR(options =>
        {
            // Detailed hub errors reach clients only in the Development environment.
            options.EnableDetailedErrors = hostEnvironment.IsDevelopment();
            // Configured values are seconds: a ClientTimeoutInterval of 30 becomes a 30-second
            // timeout, and HandshakeTimeout works the same way.
            options.ClientTimeoutInterval = TimeSpan.FromSeconds(signalROptions.ClientTimeoutInterval);
            options.HandshakeTimeout = TimeSpan.FromSeconds(signalROptions.HandshakeTimeout);
            // Passed through unchanged, so the configured value is in bytes, the unit SignalR uses
            // for this limit.
            options.MaximumReceiveMessageSize = signalROptions.MaximumReceiveMessageSize;
            // LorronixHubFilter runs around invocations on every hub.
            options.AddFilter<LorronixHubFilter>();
        });
    }

    /// <summary>
    /// Binds the Services:NetworkingHost section and validates it at host start.
    /// </summary>
    public static void AddNetworkingHostConfiguration(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.Configure<NetworkingHostConfiguration>(
            configuration.GetSection("Services").GetSection("NetworkingHost"));

        services.AddSingleton<
            IValidateOptions<NetworkingHostConfiguration>,
            ValidateNetworkingHostConfiguration>();

        services.AddOptionsWithValidateOnStart<NetworkingHostConfiguration, ValidateNetworkingHostConfiguration>();
    }

    /// <summary>
    /// Registers JWT validation for tokens signed with the Token section's key and makes that
    /// scheme the default. The scheme name is read from configuration at once because
    /// AddAuthentication needs it now; the validation parameters are filled in later, from the
    /// validated TokenConfiguration, when the named JwtBearerOptions are first built.
    /// </summary>
    public static void AddLorronixAuthentication(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        var tokenOptions = configuration.GetSection("Token").Get<TokenConfiguration>();

        services.AddAuthentication(tokenOptions.AuthenticationScheme)
            .AddJwtBearer(tokenOptions.AuthenticationScheme);

        services.AddSingleton<IConfigureOptions<JwtBearerOptions>>(serviceProvider =>
        {
            TokenConfiguration tokenConfiguration = serviceProvider
                .GetRequiredService<IOptions<TokenConfiguration>>()
                .Value;

            return new ConfigureNamedOptions<JwtBearerOptions>(
                tokenConfiguration.AuthenticationScheme,
                options =>
                {
                    // Issuer, audience and signature are checked against the Token settings; the
                    // signing key is the UTF-8 bytes of SecretKey, so tokens must be signed with
                    // that same string.
                    options.TokenValidationParameters = new TokenValidationParameters
                    {
                        ValidIssuer = tokenConfiguration.Issuer,
                        ValidAudience = tokenConfiguration.Audience,
                        IssuerSigningKey = new SymmetricSecurityKey(
                            Encoding.UTF8.GetBytes(
                                tokenConfiguration.SecretKey))
                    };
                });
        });
    }

    /// <summary>
    /// Adds Keycloak JWT validation under the scheme name "Bearer", bound from the Keycloak
    /// section, and applies ConfigureJwtBearerOptions so this scheme can hand tokens from the
    /// configured issuer to the Token scheme.
    /// </summary>
    public static void AddLorronixKeycloakAuthentication(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.AddKeycloakWebApiAuthentication(
            (options, _) =>
            {
                configuration.BindKeycloakOptions(options, "Keycloak");
            },
            ConfigureJwtBearerOptions,
            "Bearer");
    }

    /// <summary>
    /// Registers Keycloak-based authorization from the same Keycloak section.
    /// </summary>
    public static void AddLorronixKeycloakAuthorization(
        this IServiceCollection services,
        IConfiguration configuration)
    {
        services.AddKeycloakAuthorization(configuration, "Keycloak");
    }

    /// <summary>
    /// Extra setup for the Keycloak "Bearer" scheme: its own HTTP handler for backchannel requests,
    /// issuer-based forwarding, and inbound claim mapping.
    /// </summary>
    internal static void ConfigureJwtBearerOptions(
        JwtBearerOptions options,
        IServiceProvider serviceProvider)
    {
        TokenConfiguration tokenConfiguration = serviceProvider
            .GetRequiredService<IOptions<TokenConfiguration>>()
            .Value;

        // Backchannel calls, such as fetching the identity provider's metadata and signing keys,
        // go through a SocketsHttpHandler given the defaults registered under "SessionsClient".
        var sessionsHandler = new SocketsHttpHandler();

        sessionsHandler.AddDefaultSocketsHttpHandlerConfiguration("SessionsClient", serviceProvider);

        options.BackchannelHttpHandler = sessionsHandler;

        // Chooses, per request, which scheme authenticates. The token is only parsed, not
        // validated, to read its issuer; the chosen scheme does the real validation.
        options.ForwardDefaultSelector = httpContext =>
        {
            string? authorization = httpContext.Request.Headers[HeaderNames.Authorization];

            if (!string.IsNullOrEmpty(authorization))
            {
                // Drops the first seven characters, the word Bearer plus one separator: "Bearer
                // eyJhbGci..." yields "eyJhbGci...", and Trim removes any extra spaces.
                var token = authorization.Substring("Bearer".Length + 1).Trim();

                // Opaque or malformed tokens fail this check and stay with the Keycloak scheme.
                if (s_jsonWebTokenHandler.CanReadToken(token))
                {
                    SecurityToken jsonWebToken = s_jsonWebTokenHandler.ReadToken(token);
                    // Ordinal, case-sensitive issuer match, so an issuer that differs even by a
                    // trailing slash counts as a different issuer.
                    bool equalsIssuer = jsonWebToken.Issuer.Equals(tokenConfiguration.Issuer, StringComparison.Ordinal);

                    // A token from the configured issuer goes to the Token scheme; anything else
                    // returns "Bearer", the name this Keycloak scheme was registered under, so the
                    // Keycloak handler keeps the request.
                    if (equalsIssuer)
                        return tokenConfiguration.AuthenticationScheme;
                    else
                        return JwtBearerDefaults.AuthenticationScheme;
                }
                else
                {
                    return JwtBearerDefaults.AuthenticationScheme;
                }
            }
            else
            {
                return JwtBearerDefaults.AuthenticationScheme;
            }
        };

        // Maps short JWT claim names to their long ClaimTypes forms, so "sub" becomes
        // ClaimTypes.NameIdentifier.
        options.MapInboundClaims = true;
    }

    #endregion

    /// <summary>
    /// TryAdd keeps any factory or localizer registered earlier; the non-generic IStringLocalizer
    /// resolves to a new Lorronix StringLocalizer each time it is requested.
    /// </summary>
    private static void AddLorronixStringLocalizer(this IServiceCollection services)
    {
        services.TryAddSingleton<IStringLocalizerFactory, StringLocalizerFactory>();
        services.TryAddTransient(typeof(IStringLocalizer), typeof(Lorronix.Sessions.Server.Localization.StringLocalizer));
    }

    private static void AddAvailableSessionIdProvider(this IServiceCollection services)
    {
        services.AddScoped<IAvailableSessionIdProvider, AvailableSessionIdProvider>();
    }

    /// <summary>
    /// One ConnectionMap for the whole application, so every scope sees the same instance.
    /// </summary>
    private static void AddConnectionMap(this IServiceCollection services)
    {
        services.AddSingleton<IConnectionMap, ConnectionMap>();
    }

    private static void AddSessionDataManager(this IServiceCollection services)
    {
        services.AddScoped<ISessionDataManager, SessionDataManager>();
    }

    private static void AddSessionIdProvider(this IServiceCollection services)
    {
        services.AddSingleton<ISessionIdProvider, SessionIdProvider>();
    }

    /// <summary>
    /// Registered as one more ILogEnricher alongside any others.
    /// </summary>
    public static void AddSessionsLogEnricher(this IServiceCollection services)
    {
        services.AddSingleton<ILogEnricher, LorronixSessionsLogEnricher>();
    }

    public static void AddNetworkServerUrlProvider(this IServiceCollection services)
    {
        services.AddHostedService<NetworkingServerUrlProviderHostedService>();

        services.AddSingleton<INetworkServerUrlProvider, NetworkServerUrlProvider>();
    }

    private static void AddConnectionHandler(this IServiceCollection services)
    {
        services
            .AddScoped<ISessionHandler, SessionConnectionHandler>();
    }

    /// <summary>
    /// Two IServerMessageSender implementations are registered, SignalR first and then WebSockets.
    /// Resolving IEnumerable&lt;IServerMessageSender&gt; yields both in that order, while resolving
    /// a single IServerMessageSender yields the WebSockets one, as the last registration wins.
    /// </summary>
    private static void AddServerMessageSenderService(this IServiceCollection services)
    {
        services.AddScoped<IServerMessageSenderService, ServerMessageSenderService>();

        services.AddSignalRMessageSender();

        services.AddWebSocketsMessageSender();
    }

    private static void AddSignalRMessageSender(this IServiceCollection services)
    {
        // Built by hand so the sender is bound to SignalRHub and receives the scope's service
        // provider.
        services.AddScoped<IServerMessageSender>(provider => new SignalRServerMessageSender<SignalRHub>(
            provider.GetRequiredService<ILogger<SignalRServerMessageSender<SignalRHub>>>(),
            provider));
    }

    private static void AddWebSocketsMessageSender(this IServiceCollection services)
    {
        services.AddWebSocketConnection();

        services.AddScoped<IWebSocketsService, WebSocketsService>();

        services.AddScoped<IServerMessageSender, WebSocketServerMessageSender>();
    }

    /// <summary>
    /// The admin mappers are registered as concrete classes, so they are injected by type rather
    /// than through an interface.
    /// </summary>
    private static void AddMappers(this IServiceCollection services)
    {
        services.AddAdminApplicationMappers();

        services.AddAdminSessionMappers();
    }

    private static void AddAdminApplicationMappers(this IServiceCollection services)
    {
        services.AddScoped<ApplicationMapper>();
    }

    private static void AddAdminSessionMappers(this IServiceCollection services)
    {
        services.AddScoped<SessionMapper>();

        services.AddScoped<SessionModelMapper>();
    }
}
