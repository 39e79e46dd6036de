/*
 * Drives the dialog in which the user picks a session mode before a session is created. On
 * opening, it reads the update, download and engine flags from the dialog parameters and decides
 * whether cloud and local sessions are possible. It then builds a localized text explaining what
 * is unavailable and preselects a mode. Networking health messages are received only while the
 * dialog is open, which keeps the shown service health current. CreateSession is also the positive
 * dialog command, and it closes the dialog with OK, passing the selected mode and the join choice.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Extensions.Localization;

using Prism.Services.Dialogs;

using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Input;

using Lorronix.Applications.HealthCheck;
using Lorronix.Applications.Wpf.Dialogs;
using Lorronix.Library.HealthCheck;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Player.Application.ViewModels
{
    [ExcludeFromCodeCoverage]
    public partial class SelectSessionModeDialogViewModel : DialogBaseViewModel,
        IRecipient<NetworkingHealthCheckDataMessage>
    {
        private readonly IMessenger _messenger;
        private readonly INetworkingServiceHealthProvider _networkingServiceHealthProvider;
        private readonly IStringLocalizer _stringLocalizer;

        #region Properties For Views

        [ObservableProperty]
        public partial bool CanCreateCloudSession { get; set; }

        [ObservableProperty]
        public partial bool CanCreateLocalSession { get; set; }

        [ObservableProperty]
        public partial ServiceHealth? ServiceHealth { get; set; }

        [ObservableProperty]
        public partial SessionMode? SessionMode { get; set; }

        [ObservableProperty]
        public partial string? InformationItem { get; set; }

        /// <summary>
        /// Routes the base dialog's positive action to CreateSessionCommand, which the RelayCommand
        /// attribute generates from CreateSession.
        /// </summary>
        public override ICommand? PositiveCommand => CreateSessionCommand;

        #endregion

        #region Constructor and destructor

        public SelectSessionModeDialogViewModel(
            IMessenger messenger,
            INetworkingServiceHealthProvider networkingServiceHealthProvider,
            IStringLocalizer stringLocalizer)
        {
            _messenger = messenger;
            _networkingServiceHealthProvider = networkingServiceHealthProvider;
            _stringLocalizer = stringLocalizer;
        }

        #endregion

        #region Relay commands

        [RelayCommand]
        public void CreateSession(bool join)
        {
            var parameters = new DialogParameters
            {
                { "SessionCreateMode", SessionMode },
                { "SessionCreateAndJoin", join }
            };

            // The dialog always closes with OK here, and the caller reads the mode and the join
            // flag from the parameters; the mode is null when neither mode is allowed.
            RaiseRequestClose(new DialogResult(ButtonResult.OK, parameters));
        }

        #endregion

        #region Internal features to manage event receivers

        public override void OnDialogClosed()
        {
            // Unregistering on close pairs with the registration in OnDialogOpened, so a closed
            // dialog stops receiving health updates.
            _messenger.UnregisterAll(this);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            Title = _stringLocalizer.GetString("Sessions_SessionModeSelectionTitle");

            var applicationIsUpdated = parameters.GetValue<bool>("ApplicationIsUpdated");
            var isDownloadAvailable = parameters.GetValue<bool>("IsDownloadAvailable");
            var engine = parameters.GetValue<Lorronix.Metadata.Applications.ApplicationMetadata.EngineType>("Engine");

            // Cloud sessions need both a downloadable cloud version and an up-to-date application,
            // while local sessions are allowed only for Unreal engine applications.
            CanCreateCloudSession = applicationIsUpdated && isDownloadAvailable;
            CanCreateLocalSession = engine == Lorronix.Metadata.Applications.ApplicationMetadata.EngineType.Unreal;

            var informationBuilder = new StringBuilder();
            // At most one cloud reason is shown, and a missing cloud version takes precedence over
            // an outdated application.
            if (!isDownloadAvailable)
            {
                informationBuilder.Append(_stringLocalizer.GetString("Sessions_CreationReasonNoCloudVersion"));
            }
            else if (!applicationIsUpdated)
            {
                informationBuilder.Append(_stringLocalizer.GetString("Sessions_CreationReasonNotUpdatedApplication"));
            }

            if (!CanCreateLocalSession)
            {
                // A blank line separates the cloud reason from the local reason when both apply;
                // when every mode is possible the text stays empty.
                if (informationBuilder.Length > 0)
                {
                    informationBuilder.AppendLine().AppendLine();
                }

                informationBuilder.Append(_stringLocalizer.GetString("Sessions_CreationReasonNoLocalUnrealSessions"));
            }

            InformationItem = informationBuilder.ToString();

            // The initial health is fetched only when a cloud session is possible, although later
            // messages update it in either case.
            if (CanCreateCloudSession)
            {
                ServiceHealth = _networkingServiceHealthProvider.ServiceHealth;
            }

            SetInitialSessionMode();
            // Registration happens last, so health messages arrive only after the initial state
            // has been set up.
            _messenger.RegisterAll(this);
        }

        private void SetInitialSessionMode()
        {
            // When both modes are possible, Local is preferred; null means no session can be
            // created.
            if (!CanCreateCloudSession && !CanCreateLocalSession)
            {
                SessionMode = null;
            }
            else
            {
                SessionMode = CanCreateLocalSession ? Lorronix.Library.Sessions.Data.SessionMode.Local : Lorronix.Library.Sessions.Data.SessionMode.Cloud;
            }
        }

        public void Receive(NetworkingHealthCheckDataMessage message)
        {
            ServiceHealth = message.ServiceHealth;
        }

        #endregion
    }
}
