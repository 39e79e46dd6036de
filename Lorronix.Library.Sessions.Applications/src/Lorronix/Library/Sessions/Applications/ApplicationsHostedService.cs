/*
 * Handles session content updates while the host runs: each update triggers a
 * duplicate-application check, a warning message when duplicates are found, then a sync of the
 * updated application. Messenger registration happens in StartAsync and is undone in StopAsync, so
 * updates are handled only between those calls.
 */
using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Extensions.Hosting;

using Lorronix.Library.Services.Applications.Communication;
using Lorronix.Library.Services.Applications.Messages;
using Lorronix.Library.Services.Applications.Validation;
using Lorronix.Library.Sessions.Messages;

namespace Lorronix.Library.Sessions.Applications;

/// <summary>
///     Hosted service to manage the applications
/// </summary>
internal sealed class ApplicationsHostedService : IHostedService, IRecipient<SessionContentUpdatedMessage>
{
    private readonly IApplicationsService _applicationsService;
    private readonly IApplicationsValidationService _applicationValidationService;
    private readonly IMessenger _messenger;
    public ApplicationsHostedService(
        IApplicationsService applicationsService,
        IApplicationsValidationService applicationValidationService,
        IMessenger messenger)
    {
        _applicationsService = applicationsService;
        _applicationValidationService = applicationValidationService;
        _messenger = messenger;
    }

    /// <inheritdoc />
    public Task StartAsync(CancellationToken cancellationToken)
    {
        _messenger.RegisterAll(this);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task StopAsync(CancellationToken cancellationToken)
    {
        _messenger.UnregisterAll(this);
        return Task.CompletedTask;
    }

    public async void Receive(SessionContentUpdatedMessage message)
    {
        var result = _applicationValidationService.ValidateDuplicatedApplications();

        // The warning is sent only when validation itself succeeded but reported duplicates; a
        // failed validation result sends nothing, and the sync still runs.
        if (result is { IsSuccess: true, Value.Success: false })
        {
            _messenger.Send(new DuplicatedApplicationsMessage(result.Value));
        }

        // CancellationToken.None means stopping the host does not cancel a sync already started.
        await _applicationsService.Sync(message.Application.Identifier, CancellationToken.None);
    }
}
