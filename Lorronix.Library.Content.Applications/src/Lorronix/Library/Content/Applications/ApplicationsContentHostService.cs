/*
 * While the host runs, this service listens on the messenger for local application files being
 * created or deleted. Each such message removes the ETag held for that file's path.
 */
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Hosting;
using Lorronix.Library.Content.ETag;
using Lorronix.Library.File.Applications.Messages;

namespace Lorronix.Library.Content.Applications;

internal sealed class ApplicationsContentHostService : IHostedService,
    IRecipient<LocalApplicationFileCreatedMessage>,
    IRecipient<LocalApplicationFileDeletedMessage>
{
    private readonly IETagService _etagService;
    private readonly IMessenger _messenger;

    public ApplicationsContentHostService(IETagService etagService, IMessenger messenger)
    {
        _etagService = etagService;
        _messenger = messenger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // RegisterAll subscribes to both message types that this class handles; StopAsync
        // unregisters them, so no messages arrive after shutdown.
        _messenger.RegisterAll(this);
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _messenger.UnregisterAll(this);
        return Task.CompletedTask;
    }

    public void Receive(LocalApplicationFileCreatedMessage message)
    {
        // A file newly created at a path may differ from an earlier one there, so any ETag kept
        // for that path is removed.
        _etagService.Delete(message.FilePath);
    }

    public void Receive(LocalApplicationFileDeletedMessage message)
    {
        _etagService.Delete(message.FilePath);
    }
}
