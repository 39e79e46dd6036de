/*
 * Main window view model for the player: it builds the window title from the assembly version and
 * brand, and turns menu choices into navigation of the "MainRegion" region. When the view is
 * navigated to, it runs the networking health check, then identity authorization, then reads the
 * create-session claim, then content authorization. Once content is authorized, it shows the
 * changelog if needed and keeps a busy dialog up while the application service starts. After that
 * it selects the Sessions tab and shows downloads. SelectedIndex and HasCreateSessionPermission
 * are shared across these steps and are reset when navigating away.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Lorronix.Applications.Application;
using Lorronix.Applications.Brand;
using Lorronix.Applications.Changelog;
using Lorronix.Applications.Content;
using Lorronix.Applications.Content.Nextcloud;
using Lorronix.Applications.HealthCheck;
using Lorronix.Applications.Identity;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Browser;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Identity;
using Lorronix.Library.Identity.Identity;
using Lorronix.Player.Library;
using Lorronix.Player.Library.Messages;

namespace Lorronix.Player.Application.ViewModels
{
    [ExcludeFromCodeCoverage]
    public partial class MainWindowViewModel : MainWindowBaseViewModel, IRecipient<NavigateMainMenuMessage>
    {
        /// <summary>
        /// Tab positions used by SelectedIndex; -1 (the initial value and the value after
        /// navigating away) means no tab is selected.
        /// </summary>
        private const int SessionsIndex = 0;
        private const int ApplicationsIndex = 1;
        private const int NewSessionIndex = 2;
        private readonly IApplicationService _applicationService;
        private readonly IChangelogService _changelogService;
        private readonly IRegionManager _regionManager;
        private readonly NetworkingHealthCheckInitializer _networkingHealthCheckInitializer;

        public MainWindowViewModel(IApplicationBrandProvider applicationBrandProvider,
                                   IApplicationExitService applicationExitService,
                                   IApplicationService applicationService,
                                   IBrowserLauncher browserLauncher,
                                   IBusyDialogService busyDialogService,
                                   IChangelogService changelogService,
                                   IClaimsPrincipalProvider claimsPrincipalProvider,
                                   IDialogService dialogService,
                                   IHost host,
                                   IHostEnvironment hostEnvironment,
                                   IIdentityAccountValidator identityAccountValidator,
                                   IIdentityService identityService,
                                   IIdentityTokenStorage identityTokenStorage,
                                   IMessenger messenger,
                                   NetworkingHealthCheckInitializer networkingHealthCheckInitializer,
                                   INextcloudAccountValidator nextcloudAccountValidator,
                                   IOptions<IdentityContext> identityContextAccessor,
                                   IRefreshAccessTokenService refreshAccessTokenService,
                                   IRegionManager regionManager,
                                   IStringLocalizer stringLocalizer)
            : base(applicationExitService,
                   browserLauncher,
                   busyDialogService,
                   claimsPrincipalProvider,
                   dialogService,
                   host,
                   identityAccountValidator,
                   identityService,
                   identityTokenStorage,
                   messenger,
                   nextcloudAccountValidator,
                   identityContextAccessor,
                   refreshAccessTokenService,
                   stringLocalizer)
        {
            _applicationService = applicationService;
            _changelogService = changelogService;
            _networkingHealthCheckInitializer = networkingHealthCheckInitializer;
            _regionManager = regionManager;

            // Initialize ApplicationVersion
            Version version = Assembly.GetExecutingAssembly().GetName().Version!;
            ApplicationVersion = $"v{version.ToString(3)}";
            // Only non-production environments get a suffix, e.g. "(Staging)"; a null
            // hostEnvironment leaves AdditionalInformation unset.
            if (hostEnvironment != null && !hostEnvironment.IsProduction())
            {
                AdditionalInformation = $"({hostEnvironment.EnvironmentName})";
            }

            if (applicationBrandProvider != null)
            {
                // Invariant culture keeps the upper-casing the same whatever the user's culture
                // is.
                HeaderTitle = applicationBrandProvider.GetApplicationTitle().ToUpper(CultureInfo.InvariantCulture);
            }
            // With no brand provider, HeaderTitle stays null and interpolates as empty, so Title
            // becomes " v2.4.1".
            Title = $"{HeaderTitle} {ApplicationVersion}";
        }

        [ObservableProperty]
        public partial int SelectedIndex { get; set; } = -1;

        /// <summary>
        /// Null means not yet known; OnNavigatedTo sets it once identity is authorized, and
        /// OnNavigatedFrom clears it.
        /// </summary>
        [ObservableProperty]
        public partial bool? HasCreateSessionPermission { get; set; }

        [ObservableProperty]
        public partial string Title { get; set; }

        [ObservableProperty]
        public partial string HeaderTitle { get; set; }

        /// <summary>
        /// Mirrors the window state reported through StateChanged; OnNavigatedTo starts it at
        /// false.
        /// </summary>
        [ObservableProperty]
        public partial bool? Maximized { get; set; }

        //Information
        [ObservableProperty]
        public partial string ApplicationVersion { get; set; }

        [ObservableProperty]
        public partial string AdditionalInformation { get; set; }

        /// <summary>
        /// Set true only in OnContentAuthorized, after the application service has started.
        /// </summary>
        [ObservableProperty]
        public partial bool DownloadsVisible { get; set; }

        [RelayCommand]
        private void ShowInformation()
        {
            // Shows the dialog registered as "About" with Show, not ShowDialog.
            _dialogService.Show("About");
        }

        [RelayCommand]
        private void SelectMenuItem(string viewName)
        {
            // Names not listed here fall through and do nothing, unlike Receive, which throws.
            switch (viewName)
            {
                case "Sessions":
                case "Applications":
                    {
                        _regionManager.RequestNavigate("MainRegion", viewName);
                        break;
                    }
                case "CreateSession":
                    {
                        // Creating a session reuses the Sessions view. It only differs from a
                        // plain Sessions navigation by this NewSessionParameterName entry with an
                        // empty value.
                        NavigationParameters navigationParameters = new()
                        {
                            { "NewSessionParameterName", string.Empty },
                        };

                        _regionManager.RequestNavigate("MainRegion", "Sessions", navigationParameters);
                        break;
                    }
            }
        }

        [RelayCommand]
        private static void ChangeState()
        {
            // Toggles the application's main window directly: Maximized goes to Normal, and any
            // other state (Normal or Minimized) goes to Maximized. The Maximized property changes
            // only through StateChanged.
            System.Windows.Application.Current.MainWindow.WindowState = System.Windows.Application.Current.MainWindow.WindowState == WindowState.Maximized
                                ? WindowState.Normal
                                : WindowState.Maximized;
        }

        [RelayCommand]
        private void StateChanged(bool maximized)
        {
            // Only records the reported state; it does not resize the window.
            Maximized = maximized;
        }

        [RelayCommand]
        private async Task ShowChangelog()
        {
            // Uses CancellationToken.None, so cancelling Cts does not stop this.
            await _changelogService.ShowChangelog(CancellationToken.None);
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // Resetting both lets the next OnNavigatedTo work out permission and tab selection
            // again from scratch.
            HasCreateSessionPermission = null;
            SelectedIndex = -1;
        }

        public override async void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Order matters: the health check runs before identity, and content is checked only
            // after identity passes and the permission is set.
            base.OnNavigatedTo(navigationContext);

            Maximized = false;
            await _networkingHealthCheckInitializer.Initialize(Cts.Token);
            if (!await CheckIdentityAuthorization(Cts.Token))
            {
                // If identity is not authorized, the permission stays null and content
                // authorization is skipped.
                return;
            }
            bool? createSession = _claimsPrincipalProvider.ClaimsPrincipal.GetCreateSession();
            // A missing claim counts as allowed: no claim gives true, true gives true, and false
            // gives false.
            HasCreateSessionPermission = !createSession.HasValue || createSession.Value;
            await CheckContentAuthorization(Cts.Token);
        }

        /// <summary>
        /// Intentionally empty: the startup work happens in OnContentAuthorized.
        /// </summary>
        protected override void OnIdentityAuthorized()
        {
        }

        protected async override void OnContentAuthorized()
        {
            // The changelog is awaited first, so the busy dialog only appears after it has been
            // dealt with. The Sessions tab and downloads become visible once Start completes, and
            // the dialog is cleared last.
            await ShowChangelogDialogIfNewVersion();
            _busyDialogService.ShowBusyDialog(_stringLocalizer.GetString("General_LoadingApplication"));
            await _applicationService.Start(Cts.Token);
            SelectedIndex = SessionsIndex;
            DownloadsVisible = true;
            _busyDialogService.ClearDialog();
        }

        #region Messaging

        public void Receive(NavigateMainMenuMessage message)
        {
            // Maps a view name to its tab, e.g. "CreateSession" gives 2; any other name throws
            // NotSupportedException.
            SelectedIndex = message.ViewName switch
            {
                "Applications" => ApplicationsIndex,
                "Sessions" => SessionsIndex,
                "CreateSession" => NewSessionIndex,
                _ => throw new NotSupportedException($"View name not handled: {message.ViewName}"),
            };
        }

        #endregion

        #region Changelogs

        private async Task ShowChangelogDialogIfNewVersion()
        {
            // Shown automatically only when the service reports it has not been shown for this
            // version; the ShowChangelog command shows it regardless.
            if (!_changelogService.ChangelogShownForCurrentVersion())
            {
                await _changelogService.ShowChangelog(CancellationToken.None);
            }
        }

        #endregion
    }
}
