/*
 * Disposes the application by calling CloseAll on the injected process service, then suppresses
 * finalization and returns an already completed ValueTask, so disposal finishes synchronously.
 */
using Lorronix.Applications.Application;
using Lorronix.Library.Processes;

namespace Lorronix.Player.Library.Applications;

internal sealed class ApplicationDisposerService : IApplicationDisposerService
{
    private readonly IProcessService _processService;

    public ApplicationDisposerService(IProcessService processService)
    {
        _processService = processService;
    }

    public ValueTask DisposeAsync()
    {
        _processService.CloseAll();

        GC.SuppressFinalize(this);

        return ValueTask.CompletedTask;
    }
}
