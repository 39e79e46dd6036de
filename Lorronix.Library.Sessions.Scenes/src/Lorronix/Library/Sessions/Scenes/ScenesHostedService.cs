/*
 * Keeps scenes in step with session content. Once the host starts it, the service subscribes to
 * the messenger. On each session content update it checks for duplicated scenes, deletes leftover
 * files from the old naming scheme, reports any remaining duplicates and syncs the scene
 * identifiers. Stopping the host unsubscribes it, so updates are only handled between StartAsync
 * and StopAsync.
 */
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Hosting;
using Lorronix.Library.File.Scenes.Files;
using Lorronix.Library.Services.Scenes;
using Lorronix.Library.Services.Scenes.Communication;
using Lorronix.Library.Services.Scenes.Messages;
using Lorronix.Library.Services.Scenes.Validation;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Metadata.Scenes;

namespace Lorronix.Library.Sessions.Scenes;

internal sealed class ScenesHostedService
    (
        IFileSystem fileSystem,
        IMessenger messenger,
        IScenesFileService scenesFileService,
        IScenesService scenesService,
        IScenesValidationService scenesValidationService
    ) : IHostedService, IRecipient<SessionContentUpdatedMessage>
{
    private readonly IFileSystem _fileSystem = fileSystem;
    private readonly IMessenger _messenger = messenger;
    private readonly IScenesFileService _scenesFileService = scenesFileService;
    private readonly IScenesService _scenesService = scenesService;
    private readonly IScenesValidationService _scenesValidationService = scenesValidationService;

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // RegisterAll subscribes this instance for every IRecipient interface it implements, which
        // here is only SessionContentUpdatedMessage.
        _messenger.RegisterAll(this);

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _messenger.UnregisterAll(this);

        return Task.CompletedTask;
    }

    public async void Receive(SessionContentUpdatedMessage message)
    {
        // Validation runs on every update, even when the message carries no scenes.
        var result = _scenesValidationService.ValidateDuplicatedScenes();

        if (!result.Success)
        {
            // Migration leftovers are pruned from the result first, so a group that only exists
            // because of an old-named file is never reported as a duplicate.
            CheckForNamingMigration(result);

            if (result.Groups.Any())
            {
                _messenger.Send(new DuplicatedScenesMessage(result));
            }
        }

        if (message.Scenes != null)
        {
            // Sync receives only the identifiers, and because it is given CancellationToken.None
            // it is not cancelled when the host stops.
            await _scenesService.Sync(message.Scenes.Select(s => s.Identifier).ToArray(), CancellationToken.None);
        }
    }

    private void CheckForNamingMigration(DuplicatedScenesValidationResult result)
    {
        var scenesRootPath = _scenesFileService.GetRootPath(false);

        // ToArray fixes the matched groups once. A lazy query would re-run File.Exists after the
        // deletions below, match nothing, and the final Except would then remove no groups.
        var scheduledForRemovalBecauseItWasMigratedFromOldNaming = result.Groups
            .Where(duplicatedSceneGroup =>
            {
                // The old naming scheme is the scene name plus ".lorronix" directly under the
                // scenes root; only groups whose SceneToRemove has such a file count as migration
                // leftovers.
                var oldFilePath = _fileSystem.Path.Combine(scenesRootPath, duplicatedSceneGroup.SceneToRemove.SceneMetadata.Name) + ".lorronix";

                return _fileSystem.File.Exists(oldFilePath);
            })
            .ToArray();

        var scenesRemoved = scheduledForRemovalBecauseItWasMigratedFromOldNaming
            .Select(d => d.SceneToRemove.SceneMetadata);

        foreach (var sceneMetadata in scenesRemoved)
        {
            // Clean old scenes, migration for file naming change.
            var fileName = sceneMetadata.Name;

            // For example, a scene named Intro gives the path root/Intro.lorronix, which is the
            // same path tested in the filter above.
            var viroowooSceneFilePath = _fileSystem.Path.Combine(scenesRootPath, fileName) + ".lorronix";

            _scenesFileService.DeleteFileAtPath(viroowooSceneFilePath, true);
        }

        // Remove from duplicate validation result.
        result.Groups = result.Groups.Except(scheduledForRemovalBecauseItWasMigratedFromOldNaming);
    }
}
