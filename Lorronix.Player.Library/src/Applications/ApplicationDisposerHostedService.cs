/*
 * Clears application data and scene directories when the host starts. On shutdown it first ends
 * any active session, then stops launched processes, then clears the same directories again. In a
 * cloud-mode session the session itself is deleted; in any other mode the player only leaves it.
 * Processes are stopped before the deletion so that files they may still hold open are released
 * first. Both deletions use one helper that retries on file-access errors.
 */
using Microsoft.Extensions.Hosting;
using Polly;
using Lorronix.Applications.Content;
using Lorronix.Library.File.Scenes.Files;
using Lorronix.Library.Processes;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Services;
using System.IO;

namespace Lorronix.Player.Library.Applications;

internal sealed class ApplicationDisposerHostedService : IHostedService
{
    private readonly IApplicationProcessor _applicationProcessor;

    private readonly IProcessService _processService;

    private readonly IScenesFileService _scenesFileService;

    private readonly ISessionService _sessionService;

    public ApplicationDisposerHostedService(IApplicationProcessor applicationProcessor,
                                            IProcessService processService,
                                            IScenesFileService scenesFileService,
                                            ISessionService sessionService)
    {
        _applicationProcessor = applicationProcessor;
        _processService = processService;
        _scenesFileService = scenesFileService;
        _sessionService = sessionService;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Runs synchronously, so any retry delays in the deletion hold up host startup.
        DeleteApplicationAndSceneDirectories();
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Passing the token to Task.Run means the work never starts if shutdown is already
        // cancelled before it is scheduled.
        await Task.Run(
            async () =>
            {
                if (_sessionService.IsInSession)
                {
                    IndexSessionData session = _sessionService.Session;
                    if (session.Mode is SessionMode.Cloud)
                    {
                        await _sessionService.Delete(session.SessionId, cancellationToken);
                    }
                    else
                    {
                        await _sessionService.Leave(cancellationToken);
                    }
                }
                // Killing is the fallback only when the graceful close reports failure.
                if (!_processService.CloseAll())
                {
                    _processService.KillAll();
                }
                DeleteApplicationAndSceneDirectories();
            }, cancellationToken
        );
    }

    private void DeleteApplicationAndSceneDirectories()
    {
        // A new pipeline is built on each call. It retries the whole delete with exponential
        // backoff and Polly's default attempt count, but only for IOException and
        // UnauthorizedAccessException, so any other exception propagates at once.
        ResiliencePipeline pipeline = new ResiliencePipelineBuilder().AddRetry(new()
        {
            BackoffType = DelayBackoffType.Exponential,
            ShouldHandle = new PredicateBuilder().Handle<IOException>()
                                                 .Handle<UnauthorizedAccessException>(),
        }).Build();
        pipeline.Execute(() =>
        {
            _applicationProcessor.ClearAll();
#pragma warning disable CS0618
            _scenesFileService.DeleteDirectories();
#pragma warning restore CS0618
        });
    }
}
