using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Networking.Server.Sessions;

namespace Networking.Server;

[ExcludeFromCodeCoverage]
public class ServerConsoleDebug : BackgroundService
{
    /// <summary>
    /// A relative path, so it resolves against the process's current working directory.
    /// </summary>
    private const string JsonFile = "Server.json";

    private readonly ISessionManager _sessionManager;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<ServerConsoleDebug> _logger;

    public ServerConsoleDebug(ISessionManager sessionManager, IFileSystem fileSystem, ILogger<ServerConsoleDebug> logger)
    {
        _sessionManager = sessionManager;
        _fileSystem = fileSystem;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        if (Console.IsInputRedirected)
            return;

        while (!stoppingToken.IsCancellationRequested)
        {
            // ReadKey is called only when a key is waiting, so it never blocks and cancellation is
            // checked between polls; passing true keeps the key from being echoed.
            if (Console.KeyAvailable)
            {
                var key = Console.ReadKey(true);

                switch (key.Key)
                {
                    case ConsoleKey.S:
                        await ServerSaveState();
                        break;

                    case ConsoleKey.L:
                        await ServerLoadState();
                        break;

                    case ConsoleKey.I:
                        ServerInfoState();
                        break;
                }
            }

            // When stopping, the delay throws on the cancelled token, which ends the loop.
            await Task.Delay(100, stoppingToken);
        }
    }

    private void ServerInfoState()
    {
        _logger.LogDebug("\n");
        _logger.LogDebug("======================");
        _logger.LogDebug(" INFO Session Objects");
        _logger.LogDebug("======================");

        foreach (var session in _sessionManager.GetSessions())
        {
            _logger.LogDebug("\tSession: {SessionId}", session.SessionId);

            // Only the dictionary values are logged; each object's id and its authorized client
            // are written, then its behaviours one level deeper.
            var sessionObjects = session.SessionObjects.Select(so => so.Value);
            foreach (var sessionObject in sessionObjects)
            {
                _logger.LogDebug("\t\tObject: [{SessionObjectId}] Auth: [{SessionObjectAuthorizedClientId}]", sessionObject.Id, sessionObject.AuthorizedClientId);

                var behaviors = sessionObject.SessionBehaviours.Select(s => s.Value);
                foreach (var behavior in behaviors)
                {
                    _logger.LogDebug("\t\t\tBehaviour: [{SessionBehaviourId}] Persist: [{SessionBehaviourPersistType}]", behavior.BehaviourId, behavior.PersistType);
                }
            }
        }
    }

    private async Task ServerSaveState()
    {
        _logger.LogDebug("\n");
        _logger.LogDebug("========================");
        _logger.LogDebug(" SAVING Session Objects");
        _logger.LogDebug("========================");

        // FileMode.Create truncates an existing file, so each save replaces the previous snapshot.
        await using var stream = _fileSystem.FileStream.New(JsonFile, FileMode.Create, FileAccess.Write);
        await _sessionManager.Save(stream);
    }

    private async Task ServerLoadState()
    {
        _logger.LogDebug("\n");
        _logger.LogDebug("=========================");
        _logger.LogDebug(" LOADING Session Objects");
        _logger.LogDebug("=========================");

        // With no saved file, the load does nothing, and the current sessions stay as they are.
        if (_fileSystem.File.Exists(JsonFile))
        {
            await using var stream = _fileSystem.FileStream.New(JsonFile, FileMode.Open, FileAccess.Read);
            await _sessionManager.Load(stream);
        }
    }
}
