/*
 * Deletes the stored ETag for a file path whenever a message reports that a local scene file was
 * created or deleted. The host's start call subscribes this instance to the messenger, and its
 * stop call unsubscribes it. While subscribed, each message passes its file path to the ETag
 * service's Delete.
 */
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Hosting;
using Lorronix.Library.Content.ETag;
using Lorronix.Library.File.Scenes.Messages;

namespace Lorronix.Library.Content.Scenes;

internal sealed class ScenesContentHostService : IHostedService,
    IRecipient<LocalSceneFileCreatedMessage>,
    IRecipient<LocalSceneFileDeletedMessage>
{
    private readonly IETagService _etagService;
    private readonly IMessenger _messenger;

    public ScenesContentHostService(IETagService etagService, IMessenger messenger)
    {
        _etagService = etagService;
        _messenger = messenger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // RegisterAll subscribes this instance to both message types it implements, so neither
        // Receive method runs before start or after stop.
        _messenger.RegisterAll(this);

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _messenger.UnregisterAll(this);

        return Task.CompletedTask;
    }

    public void Receive(LocalSceneFileCreatedMessage message)
    {
        // A new file is handled like a deleted one: any ETag already stored under that path is
        // dropped.
        _etagService.Delete(message.FilePath);
    }

    public void Receive(LocalSceneFileDeletedMessage message)
    {
        _etagService.Delete(message.FilePath);
    }
}
