/*
 * Handles the event raised when applications with duplicated identifiers are found in a session.
 * The handler passes the duplicate groups to the base class's BackupOldDuplicatedApplications,
 * shows the user a localized dialog listing the clashing identifiers and the returned backup
 * paths, and then ends this player's part in the session. All of this is wired up in the
 * constructor, so no other call is needed.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Prism.Events;
using Prism.Services.Dialogs;
using Lorronix.Library.Applications;
using Lorronix.Library.Dialogs;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.Services.Applications.Communication;
using Lorronix.Library.Services.Applications.Events;
using Lorronix.Library.Services.Applications.Validation;
using Lorronix.Library.Sessions.Services;
using Lorronix.Player.Library.Applications.Configuration;

namespace Lorronix.Player.Library.Applications
{
    internal sealed class SessionApplicationsService : BaseApplicationsService
    {
        public SessionApplicationsService(
            IBusyDialogService busyDialogService,
            IDialogService dialogService,
            IEventAggregator eventAggregator,
            IApplicationsFileService applicationsFileService,
            ISessionConsumerService sessionService,
            IStringLocalizer stringLocalizer) : base(applicationsFileService)
        {
            // The true argument keeps a strong reference to this handler, so the subscription
            // stays alive even though the service stores no reference to it.
            eventAggregator.GetEvent<DuplicatedApplicationsEvent>().Subscribe(async result =>
            {
                IEnumerable<string> backupPaths = BackupOldDuplicatedApplications(result.Groups);

                // Flatten every group into one list of file names, e.g. two groups of two
                // applications give four entries.
                string[] invalidIdentifiers = result.Groups.SelectMany(g => g.Applications.Select(
                    s => Path.GetFileName(s.ApplicationMetadata.Name))).ToArray();

                // The two newline-joined lists fill the resource's format arguments in order:
                // identifiers first, backup paths second.
                string message = stringLocalizer.GetString("Sessions_DuplicatedApplicationIdentifiersContent",
                    string.Join('\n', invalidIdentifiers),
                    string.Join('\n', backupPaths));
                await dialogService.ShowPositiveDialog(stringLocalizer.GetString("Sessions_DuplicatedApplicationIdentifiersTitle"),
                    message, stringLocalizer.GetString("General_Ok"));

                // The owner stops the session and any other participant leaves it, only after the
                // dialog is closed.
                if (sessionService.IsSessionOwner)
                {
                    await busyDialogService.ShowBusyDialog(
                        async () => await sessionService.Stop(CancellationToken.None),
                        stringLocalizer.GetString("SessionInfo_StopSession"), CancellationToken.None);
                }
                else
                {
                    await busyDialogService.ShowBusyDialog(
                        async () => await sessionService.Leave(CancellationToken.None),
                        stringLocalizer.GetString("Sessions_LeavingSession"), CancellationToken.None);
                }
            }, true);
        }
    }
}
