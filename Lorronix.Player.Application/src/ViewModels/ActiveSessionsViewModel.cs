/*
 * Adds player-specific behaviour to the active sessions list. One command builds a join link for a
 * session through the deep-linking service, puts it on the clipboard and confirms with a dialog.
 * It also chooses the stop-session confirmation text by session mode. The base class receives
 * every constructor dependency except the deep-linking service.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Localization;
using Prism.Services.Dialogs;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Lorronix.Applications.DeepLinking;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Services;
using Lorronix.Player.Application.Mappers;

namespace Lorronix.Player.Application.ViewModels
{
    [ExcludeFromCodeCoverage]
    public partial class ActiveSessionsViewModel : BaseActiveSessionsViewModel
    {
        /// <summary>
        /// Used only to turn a session id into the join URI that gets copied.
        /// </summary>
        private readonly IDeepLinkingService _deepLinkingService;

        public ActiveSessionsViewModel(
            IBusyDialogService busyDialogService,
            IDeepLinkingService deepLinkingService,
            IDialogService dialogService,
            PlayerSessionMapper sessionMapper,
            ISessionService sessionService,
            IStringLocalizer stringLocalizer)
            : base(busyDialogService, dialogService, sessionMapper, sessionService, stringLocalizer)
        {
            _deepLinkingService = deepLinkingService;
        }

        /// <summary>
        /// The toolkit generator exposes this as CopySessionLinkCommand; the command parameter is
        /// the session row whose id is linked.
        /// </summary>
        [RelayCommand]
        private async Task CopySessionLink(IndexSessionViewModel item)
        {
            SetTextToClipboard(
                _deepLinkingService.CreateJoinSessionUri(item.SessionId));

            // Shown only after the link is set on the clipboard, so the message never appears
            // before the copy.
            await _dialogService.ShowPositiveDialog(
                _stringLocalizer.GetString("SessionInfo_SessionLinkCopiedTitle"),
                _stringLocalizer.GetString("SessionInfo_SessionLinkCopiedContent"),
                _stringLocalizer.GetString("General_Ok"));
        }

        protected override async Task<ButtonResult> ShowStopSessionConfirmationDialog(IndexSessionViewModel sessionViewModel)
        {
            // Local sessions get their own warning key; every other mode shares the general one.
            var message = sessionViewModel.Mode == SessionMode.Local
                ? "Sessions_StopLocalSessionConfirmation"
                : "Session_StopSessionConfirmation";

            // The base dialog's button result is returned unchanged, so the caller decides whether
            // to stop.
            return await ShowConfirmationDialog(
                _stringLocalizer.GetString("Sessions_StopSession"),
                _stringLocalizer.GetString(message));
        }
    }
}
