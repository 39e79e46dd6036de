/*
 * Reacts to duplicated-application validation results sent over the messenger. It passes the
 * duplicate groups to the base class's backup routine, tells the user which applications collided
 * and what was backed up, and then ends the session. Registration happens in the constructor, so
 * messages are handled from construction onward. The ending step depends on role: a session owner
 * deletes the session and any other participant leaves it, each inside a busy dialog shown after
 * the notice is dismissed.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Localization;
using Prism.Services.Dialogs;
using System.IO.Abstractions;
using Lorronix.Library.Dialogs;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.Services.Applications.Communication;
using Lorronix.Library.Services.Applications.Messages;
using Lorronix.Library.Services.Applications.Validation;
using Lorronix.Library.Sessions.Services;

namespace Lorronix.Player.Library.Wpf.Applications;

internal sealed class SessionApplicationsService : BaseApplicationsService, IRecipient<DuplicatedApplicationsMessage>
{
    private readonly IBusyDialogService _busyDialogService;
    private readonly IDialogService _dialogService;
    private readonly IFileSystem _fileSystem;
    private readonly ISessionConsumerService _sessionService;
    private readonly IStringLocalizer _stringLocalizer;

    public SessionApplicationsService(
        IApplicationsFileService applicationsFileService,
        IBusyDialogService busyDialogService,
        IDialogService dialogService,
        IFileSystem fileSystem,
        IMessenger messenger,
        ISessionConsumerService sessionService,
        IStringLocalizer stringLocalizer) : base(applicationsFileService, fileSystem)
    {
        _busyDialogService = busyDialogService;
        _dialogService = dialogService;
        _fileSystem = fileSystem;
        _sessionService = sessionService;
        _stringLocalizer = stringLocalizer;

        // RegisterAll subscribes each IRecipient interface this class implements, here only
        // DuplicatedApplicationsMessage, which makes Receive below the handler.
        messenger.RegisterAll(this);
    }

    public async void Receive(DuplicatedApplicationsMessage message)
    {
        var backedUpApplications = BackupOldDuplicatedApplications(
            message.ValidationResult.Groups);

        // Flattens all groups into one list of bare file names, so a metadata name such as
        // folder/sub/game.exe is shown as game.exe.
        var duplicatedApplicationNames = message.ValidationResult.Groups
            .SelectMany(g => g.Applications.Select(s => _fileSystem.Path.GetFileName(s.ApplicationMetadata.Name)))
            .ToArray();

        // The first format argument is the duplicated names and the second is the entries returned
        // by the backup step, each list joined one item per line.
        var messageContent = _stringLocalizer.GetString(
            "Sessions_DuplicatedApplicationIdentifiersContent",
            string.Join('\n', duplicatedApplicationNames),
            string.Join('\n', backedUpApplications));

        await _dialogService.ShowPositiveDialog(
            _stringLocalizer.GetString("Sessions_DuplicatedApplicationIdentifiersTitle"),
            messageContent,
            _stringLocalizer.GetString("General_Ok"));

        // Runs only after the notice is dismissed because the dialog call is awaited; both
        // branches pass CancellationToken.None, so ending the session cannot be cancelled from
        // here.
        if (_sessionService.IsSessionOwner)
        {
            await _busyDialogService.ShowBusyDialog(
                async () => await _sessionService.Delete(CancellationToken.None),
                _stringLocalizer.GetString("SessionInfo_StopSession"),
                CancellationToken.None);
        }
        else
        {
            await _busyDialogService.ShowBusyDialog(
                async () => await _sessionService.Leave(CancellationToken.None),
                _stringLocalizer.GetString("Sessions_LeavingSession"),
                CancellationToken.None);
        }
    }
}
