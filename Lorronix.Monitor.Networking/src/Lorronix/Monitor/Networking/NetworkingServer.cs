/*
 * Hosts a socket-based networking server inside an ASP.NET Core web application that is built anew
 * on each Start call. Start first waits briefly for any disposal left over from the previous Stop.
 * It then builds a host with console and log4net logging, the injected singletons, Protobuf
 * message serialization and the socket protocol, starts it, and adds one socket listener for the
 * given protocol and port. Stop waits on the connection checker while clients remain, stops the
 * host and hands its disposal to a background task. DisposeAsync runs Stop only while a host is
 * live.
 */
using System.IO.Abstractions;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.EventLog;
using Networking.Messages;
using Networking.Protocols.Socket.Messages;
using Networking.Protocols.Socket.Protocol;
using Networking.Protocols.Socket.Server;
using Networking.Serialization;
using Networking.Serialization.Protobuf.Server;
using Networking.Server;
using Networking.Server.Abstractions.Serialization;
using Networking.Server.Configuration;
using Lorronix.Applications.Server;
using Lorronix.Library.Core.Environments;

namespace Lorronix.Monitor.Networking;

/// <inheritdoc cref="INetworkingServer"/>
internal sealed class NetworkingServer(
    IClientConnectionChecker clientConnectionChecker,
    IConfiguration configuration,
    IEnvironment environment,
    IFileSystem fileSystem,
    IHostEnvironment hostEnvironment,
    ILogger<NetworkingServer> logger,
    Log4NetProvider log4NetProvider) : INetworkingServer, IAsyncDisposable
{
    /// <summary>
    /// Holds the live host: set by Start, cleared by Stop, and checked by Stop and DisposeAsync to
    /// decide whether there is anything to shut down.
    /// </summary>
    private WebApplication? _app;
    /// <summary>
    /// Background disposal task left by the last Stop, waited on by the next Start.
    /// </summary>
    private Task? _pendingDispose;

    /// <summary>
    /// Determines whether the server has been disposed.
    /// </summary>
    internal bool Disposed { get; private set; }

    /// <inheritdoc/>
    public async Task Start(string protocol, int port, CancellationToken cancellationToken)
    {
        // The new host is built only after the old one has had up to 10 seconds to release. Wait's
        // result is discarded, so Start continues even if disposal is unfinished, and a cancelled
        // token throws here.
        if (_pendingDispose is not null)
        {
            logger.LogInformation("Awaiting the end of the previous dispose...");
            _ = _pendingDispose.Wait(TimeSpan.FromSeconds(10), cancellationToken);
            _pendingDispose = null;
        }

        logger.LogInformation("Starting server...");

        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            ContentRootPath = AppContext.BaseDirectory,
        });

        // Logging is reduced to console here; log4net joins below as a registered ILoggerProvider
        // singleton.
        _ = builder.Logging.ClearProviders();
        _ = builder.Logging.AddConsole();

        // Any event log provider registration still present is found by its implementation type
        // and removed.
        ServiceDescriptor? eventLogProvider = builder.Services
            .FirstOrDefault(s => s.ImplementationType == typeof(EventLogLoggerProvider));
        if (eventLogProvider is not null)
        {
            _ = builder.Services.Remove(eventLogProvider);
        }

        // The server's own injected instances are registered again so that services inside the new
        // host resolve the same objects.
        _ = builder.Services.AddSingleton(environment);
        _ = builder.Services.AddSingleton(fileSystem);
        _ = builder.Services.AddSingleton(hostEnvironment);
        _ = builder.Services.AddSingleton(logger);
        _ = builder.Services.AddSingleton(configuration);
        _ = builder.Services.AddSingleton<ILoggerProvider>(log4NetProvider);

        _ = builder.WebHost.UseKestrel(options => options.AddServerHeader = false);
        _ = builder.WebHost.ConfigureKestrel(options => options.AddServerHeader = false);
        _ = builder.WebHost.UseSetting(WebHostDefaults.SuppressStatusMessagesKey, "True");

        _ = builder.Services.Configure<MvcOptions>(options => options.RequireHttpsPermanent = true);
        _ = builder.Services.Configure<JsonOptions>(
            options => options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter()));
        _ = builder.Services.Configure<ServerConfiguration>(options =>
        {
            options.AESKey = "<AES_KEY>";
            options.AESIV = "<AES_IV>";
            options.ClientPlainPassword = "<CLIENT_PASSWORD>";
        });

        // The networking server's own chain, as its standalone start registers it for sockets; the
        // socket listeners are added on demand below.
        _ = builder.Services.AddSingleton<ProtobufServerMessageSerializationProvider>();
        // Both serialization interfaces forward to the one concrete singleton, so all three
        // registrations share a single instance.
        _ = builder.Services.AddSingleton<IMessageSerializationProvider>(p => p.GetRequiredService<ProtobufServerMessageSerializationProvider>());
        _ = builder.Services.AddSingleton<IServerMessageSerializationProvider>(p => p.GetRequiredService<ProtobufServerMessageSerializationProvider>());
        builder.Services.AddProtobufSerialization();
        builder.Services.ConfigureProtobufMessagesSerialization(typeof(Message).Assembly);
        builder.Services.ConfigureDefaultProtobufMessagesSerialization();
        // Session and keep-alive options bind from the "Sessions" and "KeepAlive" sections of the
        // new host's configuration.
        _ = builder.Services.Configure<SessionsConfiguration>(builder.Configuration.GetSection("Sessions"));
        _ = builder.Services.AddNetworkingServer();
        builder.Services.AddSocketProtocol();
        _ = builder.Services.Configure<KeepAliveOptions>(builder.Configuration.GetSection("KeepAlive"));
        // The assembly holding KeepAliveMessage is registered for Protobuf serialization in
        // addition to the one holding Message.
        builder.Services.ConfigureProtobufMessagesSerialization(typeof(KeepAliveMessage).Assembly);
        builder.Services.AddSocketServerListeners();

        _app = builder.Build();
        await _app.StartAsync(cancellationToken);

        // The listener is added through the started host's services, so the caller's protocol and
        // port take effect only after StartAsync has succeeded.
        _ = _app.Services.GetRequiredService<IServerSocketListeners>()
            .AddListener(protocol, options =>
            {
                options.Port = port;
                options.WaitDelay = 0.1f;
            });
    }

    /// <inheritdoc/>
    public async Task Stop(CancellationToken cancellationToken)
    {
        // Returns early when no host is live, so repeated Stop or DisposeAsync calls do nothing.
        if (_app is null)
        {
            logger.LogInformation("Server already stopped");
            return;
        }

        // The checker gets a callback rather than a number, so each of its up to 10 retries reads
        // the current connected count.
        var clientsProvider = _app.Services.GetRequiredService<IServerConnectedClientsProvider>();
        await clientConnectionChecker.WaitForClientsToDisconnect(
            () => clientsProvider.ConnectedCount,
            maxRetries: 10,
            cancellationToken);

        // Disposed is reset before shutdown and becomes true only when the background disposal
        // finishes.
        Disposed = false;
        logger.LogInformation("Stopping server...");
        await _app.StopAsync(cancellationToken);
        DisposeHost(_app, cancellationToken);
        // Clearing _app marks the server stopped, so a later Start builds a fresh host.
        _app = null;
        logger.LogInformation("Server stopped");
    }

    /// <inheritdoc cref="IAsyncDisposable.DisposeAsync"/>
    public async ValueTask DisposeAsync()
    {
        if (_app is not null)
        {
            await Stop(CancellationToken.None);
        }
    }
    /// <summary>
    /// Disposes the host on a thread-pool task, so Stop returns without waiting, and stores that
    /// task for the next Start. The catch only sees exceptions raised while scheduling; failures
    /// during disposal stay inside the task. If the token is already cancelled, the task never runs
    /// and Disposed stays false.
    /// </summary>
    private void DisposeHost(IHost hostToDispose, CancellationToken cancellationToken)
    {
        try
        {
            _pendingDispose = Task.Run(
                async () =>
                {
                    if (hostToDispose is IAsyncDisposable asyncDisposableHost)
                    {
                        await asyncDisposableHost.DisposeAsync();
                    }
                    else
                    {
                        hostToDispose.Dispose();
                    }

                    Disposed = true;
                },
                cancellationToken);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error releasing resources on server stop");
        }
    }
}
