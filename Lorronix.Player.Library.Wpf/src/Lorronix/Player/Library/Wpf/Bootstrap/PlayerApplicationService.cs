/*
 * Supplies the player's startup work to the shared application base class by overriding
 * Initialize.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Lorronix.Applications.Application;
using Lorronix.Applications.Server;
using Lorronix.Applications.Wpf.Application;
using Lorronix.Player.Library.Sessions;
using Prism.Services.Dialogs;

namespace Lorronix.Player.Library.Wpf.Bootstrap;

internal sealed class PlayerApplicationService : ApplicationBaseService
{
    private readonly IPlayService _playService;
    private readonly IServerLauncherService _serverLauncherService;

    public PlayerApplicationService(
        IApplicationExitService applicationExitService,
        IDialogService dialogService,
        ILogger<PlayerApplicationService> logger,
        IPlayService playService,
        IServerLauncherService serverLauncherService,
        IStringLocalizer stringLocalizer)
        : base(
            applicationExitService,
            dialogService,
            logger,
            stringLocalizer)
    {
        _playService = playService;
        _serverLauncherService = serverLauncherService;
    }

    protected override async Task Initialize(
        CancellationToken cancellationToken)
    {
        // Init finishes synchronously on the calling thread before the server launch begins, so
        // the play service is set up first.
        _playService.Init();

        // Task.Run moves the server start onto the thread pool; the token goes both to Task.Run,
        // which skips the delegate if already cancelled, and to Start itself.
        await Task.Run(async () =>
        {
            await _serverLauncherService.Start(
                cancellationToken);
        }, cancellationToken);
    }
}
