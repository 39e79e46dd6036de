namespace Microsoft.Extensions.DependencyInjection;

using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Lorronix.Applications.Server;
using Lorronix.Applications.Server.Communication;
using Lorronix.Applications.Server.Communication.Local;
using Lorronix.Applications.Server.Communication.SignalR;
using Lorronix.Applications.Server.Communication.WebSockets;
using Lorronix.Applications.Server.Connections;
using IConnectionAbortService = Lorronix.Applications.Server.Connections.IConnectionAbortService;
using Lorronix.Applications.Server.Tokens;
using Lorronix.Library.Services.Communication;

using System.Security.Cryptography;

/// <summary>
/// Provides extension methods for registering server-related services.
/// </summary>
/// <remarks>These methods are intended to simplify the registration of core server services, including
/// connection management, authentication, and client connection checking, within an ASP.NET Core dependency injection
/// container.</remarks>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Provides the cryptographic key used for signing tokens and other security-related operations.
    /// </summary>
    /// <remarks>
    /// This field generates a new, cryptographically secure byte array at runtime and encodes it as a
    /// Base64 string. Because the key is initialized at runtime, it is unique to each application instance and not
    /// persisted between restarts.
    /// </remarks>
    private static readonly string s_secretKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
    /// <summary>
    /// Specifies the default signing algorithm used for token authentication.
    /// </summary>
    private const string Algorithm = "HS256";

    /// <summary>
    /// Registers the connection abort service in the specified service collection.
    /// </summary>
    /// <param name="services">The service collection to which the connection abort service will be added.</param>
    public static void AddConnectionAbort(this IServiceCollection services)
    {
        services.AddSingleton<IConnectionAbortService, ConnectionAbortService>();
    }

    /// <summary>
    /// Registers the server-related services and dependencies with the specified service collection.
    /// </summary>
    /// <remarks>
    /// Call this method to enable server functionality in your application's dependency injection
    /// container. All required services are registered with singleton lifetimes, ensuring consistent behavior across
    /// the application.
    /// </remarks>
    /// <param name="services">The <see cref="IServiceCollection"/> to which server services will be added. Cannot be null.</param>
    public static void AddServer(this IServiceCollection services)
    {
        services.AddSingleton<IServerStatus, ServerStatusService>();
        // AddSignalRServerMessageSender reads its service provider from this accessor, so that
        // method depends on this registration.
        services.AddSingleton<IServerServiceProviderAccessor, ServerServiceProviderAccessor>();
    }

    /// <summary>
    /// Registers the server launcher service as a singleton in the specified service collection.
    /// </summary>
    /// <param name="services">The service collection to which the server launcher service will be added. Cannot be null.</param>
    public static void AddServerLauncherService(this IServiceCollection services)
    {
        services.AddSingleton<IServerLauncherService, ServerLauncherService>();
    }

    /// <summary>
    /// Registers the client connection checker and its dependencies with the specified service collection.
    /// </summary>
    /// <param name="services">The service collection to which the client connection checker will be added.</param>
    public static void AddClientConnectionChecker(this IServiceCollection services)
    {
        services.AddSingleton<IClientConnectionChecker, ClientConnectionChecker>();
    }

    /// <summary>
    /// Registers the local server message sender services as scoped services in the specified service collection.
    /// </summary>
    /// <remarks>
    /// Call this method during application startup to enable dependency injection of <see
    /// cref="LocalServerMessageSenderService"/> throughout the application. This is typically used in scenarios where
    /// message sending logic needs to be shared and managed centrally.
    /// </remarks>
    /// <param name="services">The <see cref="IServiceCollection"/> to which the local server message sender service will be added.</param>
    public static void AddLocalServerMessageSenderService(this IServiceCollection services)
    {
        services.AddScoped<ILocalServerMessageSenderService, LocalServerMessageSenderService>();
        services.AddScoped<ILocalServerClientMessageSenderService, LocalServerClientMessageSenderService>();
    }

    /// <summary>
    /// Registers the server message sender services and their dependencies with the specified dependency injection
    /// container.
    /// </summary>
    /// <remarks>
    /// This method registers both the core and interface-based message sender services, enabling
    /// dependency injection of either the concrete or abstracted implementations. Call this method during application
    /// startup to ensure message sender services are available throughout the application lifetime.
    /// </remarks>
    /// <param name="services">The <see cref="IServiceCollection"/> to which the message sender services will be added. Cannot be null.</param>
    public static void AddServerMessageSenderService(this IServiceCollection services)
    {
        services.AddScoped<ServerClientMessageSenderService>();
        // Forwarding to the concrete registration puts one instance per scope behind both
        // interfaces. Registering each interface directly with the class would create two separate
        // instances per scope.
        services.AddScoped<IServerMessageSenderService>(provider => provider.GetRequiredService<ServerClientMessageSenderService>());
        services.AddScoped<IServerClientMessageSenderService>(provider => provider.GetRequiredService<ServerClientMessageSenderService>());
    }

    /// <summary>
    /// Registers the SignalR server message sender service and its dependencies with the specified service collection.
    /// </summary>
    /// <remarks>
    /// Call this method during application startup to enable SignalR-based server message sending capabilities. 
    /// the service is registered as a scoped service, meaning a new instance is created for each request. This method
    /// also registers the associated message sender interfaces, making them available through dependency
    /// injection.
    /// </remarks>
    /// <typeparam name="THub">The type of SignalR hub for which the message sender service will be registered. Must derive from <see cref="Hub"/>.</typeparam>
    /// <param name="services">The <see cref="IServiceCollection"/> to which the SignalR server message sender service and related services will be added.</param>
    public static void AddSignalRServerMessageSender<THub>(this IServiceCollection services) where THub : Hub
    {
        // The factory is registered under the concrete type, which the two forwarding
        // registrations below resolve. It takes its provider from IServerServiceProviderAccessor
        // rather than the current scope, so AddServer must have been called first or
        // GetRequiredService throws when the sender is first resolved.
        services.AddScoped(provider => new SignalRServerClientMessageSender<THub>(
            provider.GetRequiredService<ILogger<SignalRServerClientMessageSender<THub>>>(),
            provider.GetRequiredService<IServerServiceProviderAccessor>().ServiceProvider
        ));
        // Both interfaces forward to the same scoped instance, so within one scope they share
        // state. AddWebSocketServerMessageSender registers the same two interfaces; if both
        // methods are called, a single resolve returns the later registration and IEnumerable
        // resolution returns both.
        services.AddScoped<IServerMessageSender>(provider => provider.GetRequiredService<SignalRServerClientMessageSender<THub>>());
        services.AddScoped<IServerClientMessageSender>(provider => provider.GetRequiredService<SignalRServerClientMessageSender<THub>>());
    }

    /// <summary>
    /// Registers WebSocket server message sender services and their dependencies with the specified service collection.
    /// </summary>
    /// <remarks>
    /// This method enables dependency injection for both general and client-specific server message sender interfaces
    /// using WebSocket-based implementations. Call this method during application startup to ensure WebSocket message sending
    /// capabilities are available throughout the application lifetime.
    /// </remarks>
    /// <param name="services">The <see cref="IServiceCollection"/> to which the WebSocket server message sender services are added.</param>
    public static void AddWebSocketServerMessageSender(this IServiceCollection services)
    {
        services.AddScoped<WebSocketServerClientMessageSender>();
        // This uses the same forwarding as the SignalR sender. If both methods are called,
        // whichever runs later supplies the instance for a single resolve.
        services.AddScoped<IServerMessageSender>(provider => provider.GetRequiredService<WebSocketServerClientMessageSender>());
        services.AddScoped<IServerClientMessageSender>(provider => provider.GetRequiredService<WebSocketServerClientMessageSender>());
    }

    /// <summary>
    /// Registers a singleton service that handles client connections for the server.
    /// </summary>
    /// <param name="services">The <see cref="IServiceCollection"/> to which the client connection handler will be added.</param>
    public static void AddClientConnectionHandler(this IServiceCollection services)
    {
        services.AddSingleton<IClientConnectionHandler, ClientConnectionHandler>();
    }

    /// <summary>
    /// Registers and configures token authentication services using the specified configuration section.
    /// </summary>
    /// <remarks>
    /// This method sets up token configuration using the 'Token' section of the provided configuration,
    /// registers a singleton validator for the token options, and applies default token settings. The token secret key is
    /// generated automatically at application startup with high entropy.
    /// </remarks>
    /// <param name="services">The <see cref="IServiceCollection"/> to which the token authentication services will be added.</param>
    /// <param name="configuration">The application configuration containing the 'Token' section used to bind token settings.</param>
    public static void AddTokenConfiguration(this IServiceCollection services, IConfiguration configuration)
    {
        // A missing Token section binds nothing and leaves the TokenConfiguration defaults in
        // place, apart from the two values set below.
        services.Configure<TokenConfiguration>(configuration.GetSection("Token"));

        services.AddSingleton<IValidateOptions<TokenConfiguration>, ValidateTokenConfiguration>();

        // Validation runs when the host starts and after all Configure actions, so the validator
        // sees the generated key and algorithm, and an invalid Token section stops startup rather
        // than failing on first use.
        services.AddOptionsWithValidateOnStart<TokenConfiguration, ValidateTokenConfiguration>();

        // Apply default token configuration
        services.Configure<TokenConfiguration>(options =>
        {
            // Configure actions run in registration order, so this runs after the binding above
            // and overwrites any SecretKey or Algorithm given in the Token section. The key is a
            // static field created once per process, so every call in the process shares it, and
            // tokens signed before a restart no longer verify afterwards.
            options.SecretKey = s_secretKey;
            options.Algorithm = Algorithm;
        });
    }

    /// <summary>
    /// Registers a singleton implementation of <see cref="ITokenProviderService"/> for generating and managing client tokens.
    /// </summary>
    /// <remarks>
    /// Call this method during application startup to enable token generation functionality. The token
    /// provider is registered as a singleton, ensuring consistent token management across the application lifetime.
    /// </remarks>
    /// <param name="services">The <see cref="IServiceCollection"/> to which the token provider service will be added. Cannot be null.</param>
    public static void AddTokenProvider(this IServiceCollection services)
    {
        services.AddSingleton<ITokenProviderService, TokenProviderService>();
    }
}
