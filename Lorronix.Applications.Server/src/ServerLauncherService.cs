/*
 * Drives the server lifecycle and tracks its status. The constructor builds the server once from
 * the communication options and starts at Stopped. Start only proceeds from Stopped, moving
 * through Starting to Started, and returns to Stopped if startup throws. Stop first waits for
 * connected clients to drop, then moves through Stopping to Stopped while stopping and disposing
 * the server. Every status change is copied to the shared IServerStatus.
 */
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Server.Communication;
using Lorronix.Applications.Server.Configuration;

namespace Lorronix.Applications.Server;

public class ServerLauncherService : IServerLauncherService
{
    private ServerStatus _currentStatus;
    /// <summary>
    /// Stays false while the constructor sets the first status, so the initial Stopped is not
    /// logged.
    /// </summary>
    private readonly bool _initialized;
    private readonly IClientConnectionChecker _clientConnectionChecker;

    private readonly IClientConnectionHandler _clientConnectionHandler;
    private readonly ILogger<ServerLauncherService> _logger;
    private readonly IServer _server;
    private readonly IServerStatus _serverStatus;

    public ServerStatus ServerStatus
    {
        get => _currentStatus;
        set
        {
            _currentStatus = value;
            // Update status on global accessor
            _serverStatus.Status = _currentStatus;

            if (_initialized)
            {
                _logger.LogDebug("Server status: {Status}", _currentStatus);
            }
        }
    }

    public ServerLauncherService(IClientConnectionChecker clientConnectionChecker,
        IClientConnectionHandler clientConnectionHandler,
        ILogger<ServerLauncherService> logger, IServer server, IServerStatus serverStatus,
        IOptions<ServerCommunicationOptions> serverCommunicationOptionsAccessor)
    {
        _clientConnectionChecker = clientConnectionChecker;
        _clientConnectionHandler = clientConnectionHandler;
        _logger = logger;
        _server = server;
        _serverStatus = serverStatus;

        var serverCommunicationOptions = serverCommunicationOptionsAccessor.Value;
        var urlBuilder = new System.Text.StringBuilder()
            .Append(serverCommunicationOptions.Protocol)
            .Append(Uri.SchemeDelimiter)
            .Append(serverCommunicationOptions.Url).Append(':').Append(serverCommunicationOptions.Port!.Value);
        _server.Build(urlBuilder.ToString());
        
        ServerStatus = ServerStatus.Stopped;

        _initialized = true;
    }

    public async Task Start(CancellationToken cancellationToken)
    {
        // Calls made while Starting, Started or Stopping return without effect.
        if (ServerStatus != ServerStatus.Stopped)
        {
            return;
        }
        
        _logger.LogDebug("Starting server...");
        ServerStatus = ServerStatus.Starting;
        try
        {
            await _server.Start(cancellationToken);
        }
        catch
        {
            // Restores Stopped so a later Start can retry, then rethrows the original exception.
            ServerStatus = ServerStatus.Stopped;
            throw;
        }
        ServerStatus = ServerStatus.Started;
        _logger.LogDebug("Server started");
    }

    public async Task Stop(CancellationToken cancellationToken)
    {
        _logger.LogDebug("Stopping server...");

        // Runs before the status changes, so the server keeps reporting Started while clients
        // drain; maxRetries 10 allows about 11 seconds. A cancellation during this wait propagates
        // out of Stop.
        await _clientConnectionChecker.WaitForClientsToDisconnect(_clientConnectionHandler.GetConnectedClients,
            maxRetries: 10, cancellationToken);

        ServerStatus = ServerStatus.Stopping;
        // Cancellation while stopping or disposing is swallowed, so the status still ends at
        // Stopped.
        try
        {
            await _server.Stop(cancellationToken);
            await _server.DisposeAsync();
        }
        catch (OperationCanceledException)
        {
        }

        ServerStatus = ServerStatus.Stopped;
        _logger.LogDebug("Server stopped");
    }
}
