/*
 * Builds the networking server host. Protobuf serialization and session settings are registered
 * first, then one transport is chosen from configuration. Grpc and SignalR each get a Startup
 * object whose ConfigureServices runs now and whose Configure runs on the built app. The socket
 * default only adds services and needs no step after the build.
 */
using System.IO.Abstractions;
using Lorronix.Networking.Server.Configuration;
using Networking.Messages;
using Networking.Protocols.Socket.Messages;
using Networking.Protocols.Socket.Protocol;
using Networking.Serialization;
using Networking.Serialization.Protobuf.Server;
using Networking.Server;
using Networking.Server.Abstractions.Serialization;
using Networking.Server.Configuration;
using LorronixPropertyNames = Lorronix.Networking.Server.Telemetry.PropertyNames;
using ServerPropertyNames = Networking.Server.Telemetry.PropertyNames;

namespace Lorronix.Networking.Server;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// Builds the networking server on the transport named by "Infrastructure:Transport" (Sockets when unset).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var services = builder.Services;
        // Reassigns the server library's static telemetry property names to this program's names
        // before any service is registered or the host is built.
        ServerPropertyNames.SessionIdPropertyName = LorronixPropertyNames.LorronixSessionIdPropertyName;
        ServerPropertyNames.SessionDurationPropertyName = LorronixPropertyNames.LorronixSessionNetworkingDurationPropertyName;

        services.AddSingleton<IFileSystem, FileSystem>();
        services.AddSingleton<ProtobufServerMessageSerializationProvider>();
        // Both provider interfaces resolve to the same singleton instance, so one protobuf
        // provider serves both roles.
        services.AddSingleton<IMessageSerializationProvider>(p => p.GetRequiredService<ProtobufServerMessageSerializationProvider>());
        services.AddSingleton<IServerMessageSerializationProvider>(p => p.GetRequiredService<ProtobufServerMessageSerializationProvider>());
        services.AddProtobufSerialization();
        services.ConfigureProtobufMessagesSerialization(typeof(Message).Assembly);
        services.ConfigureDefaultProtobufMessagesSerialization();
        services.Configure<SessionsConfiguration>(builder.Configuration.GetSection("Sessions"));
        services.AddNetworkingServer();
        services.AddHostedService<ServerConsoleDebug>();

        Action<WebApplication>? configure = null;
        // A missing Infrastructure section or Transport value falls back to Sockets, and any enum
        // value other than Grpc or SignalR also takes the default branch.
        switch (builder.Configuration.GetSection("Infrastructure").Get<InfrastructureOptions>()?.Transport ?? TransportType.Sockets)
        {
            case TransportType.Grpc:
                var grpc = new Grpc.Startup(builder.Configuration, builder.Environment);
                grpc.ConfigureServices(services);
                services.AddServerGrpc(builder.Environment);
                configure = app => grpc.Configure(app, app.Environment);
                break;
            case TransportType.SignalR:
                var signalR = new SignalR.Startup(builder.Configuration, builder.Environment);
                signalR.ConfigureServices(services);
                services.AddServerSignalR(builder.Configuration, builder.Environment);
                configure = app => signalR.Configure(app, app.Environment);
                break;
            default:
                services.AddSocketProtocol();
                services.Configure<KeepAliveOptions>(builder.Configuration.GetSection("KeepAlive"));
                // The socket transport adds its keep-alive message assembly to protobuf
                // serialization, on top of the general message assembly registered above.
                services.ConfigureProtobufMessagesSerialization(typeof(KeepAliveMessage).Assembly);
                services.AddSocketServerProtocol(builder.Configuration);
                break;
        }

        var app = builder.Build();
        // Runs the chosen transport's Configure on the built app; the socket path leaves configure
        // null, so this call does nothing.
        configure?.Invoke(app);
        return app;
    }
}
