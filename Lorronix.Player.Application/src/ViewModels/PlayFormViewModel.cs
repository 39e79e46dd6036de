/*
 * Collects launch choices for a play dialog (VR or desktop, hand tracker, extra command-line text
 * and an optional run mode) and returns them as PlayFormData in an OK dialog result. On opening,
 * it fills the fields from saved user options, or from fixed values when the brand provider
 * reports the Igloo player, and builds the run-mode list from the current session application's
 * metadata. Play, also bound as the positive button, first writes changed settings back, then
 * assembles the argument string and closes the dialog. Typed extra parameters are stripped of
 * "--igloo", so that flag is added only by the brand check.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Prism.Services.Dialogs;
using System.Diagnostics.CodeAnalysis;
using System.Security.Claims;
using Lorronix.Applications.Brand;
using Lorronix.Applications.Wpf.Dialogs;
using Lorronix.Library.Core.Localization;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.File.Applications.Files;
using Lorronix.Library.File.UserSettings;
using Lorronix.Library.Identity.Identity;
using Lorronix.Library.Sessions.Services;
using Lorronix.Metadata.Applications;
using Lorronix.Player.Application.Data;
using Lorronix.Player.Library.Configuration;

namespace Lorronix.Player.Application.ViewModels
{
    [ExcludeFromCodeCoverage]
    public partial class PlayFormViewModel : DialogBaseViewModel
    {
        private readonly IApplicationBrandProvider _applicationBrandProvider;
        private readonly IApplicationsFileService _applicationsFileService;
        private readonly IClaimsPrincipalProvider _claimsPrincipalProvider;
        private readonly ICultureInfoProvider _cultureInfoProvider;
        private readonly ILogger<PlayFormViewModel> _logger;
        private readonly ISessionConsumerService _sessionService;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly IUserSettingsWriterService _userSettingsWriterService;

        private readonly ApplicationLocaleOptions _applicationLocaleOptions;
        /// <summary>
        /// Read once at construction and updated in place by CheckAndSaveConfig, so it is the
        /// baseline for deciding whether the next Play must write settings.
        /// </summary>
        private readonly PlayerUserOptions _playerUserOptions;

        [ObservableProperty]
        private string avatarName;

        [ObservableProperty]
        private bool isVRSelectionVisible;

        [ObservableProperty]
        private bool isVR = true;

        /// <summary>
        /// 0 means disabled by default, and -1 is forced for the Igloo brand; other values come
        /// from saved options.
        /// </summary>
        [ObservableProperty]
        private int handTracker;

        private string _extraParameters;

        public string ExtraParameters
        {
            get { return _extraParameters; }
            set
            {
                // Sanitizing in the setter covers both typed and loaded text, e.g. "--igloo -x" is
                // stored as " -x".
                string sanitizedValue = SanitizeExtraParameters(value);
                SetProperty(ref _extraParameters, sanitizedValue);
            }
        }

        [ObservableProperty]
        private bool startsExpanded;

        [ObservableProperty]
        private string? runModesTitle;

        /// <summary>
        /// Each entry pairs a display name with its arguments; null arguments mean nothing is
        /// appended on Play.
        /// </summary>
        [ObservableProperty]
        private IEnumerable<Tuple<string, string?>>? runModes;

        [ObservableProperty]
        private Tuple<string, string?>? selectedRunMode;

        [ObservableProperty]
        private bool advancedSettingsVisible;

        public override System.Windows.Input.ICommand PositiveCommand => PlayCommand;

        public PlayFormViewModel(
            IApplicationBrandProvider applicationBrandProvider,
            IApplicationsFileService applicationsFileService,
            IClaimsPrincipalProvider claimsPrincipalProvider,
            ICultureInfoProvider cultureInfoProvider,
            ILogger<PlayFormViewModel> logger,
            IOptions<ApplicationLocaleOptions> applicationLocaleOptionsAccessor,
            IOptions<PlayerOptions> playerOptionsAccessor,
            IOptions<PlayerUserOptions> playerUserOptionsAccessor,
            ISessionConsumerService sessionConsumerService,
            IStringLocalizer stringLocalizer,
            IUserSettingsWriterService userSettingsWriterService)
        {
            _applicationBrandProvider = applicationBrandProvider;
            _applicationsFileService = applicationsFileService;
            _claimsPrincipalProvider = claimsPrincipalProvider;
            _cultureInfoProvider = cultureInfoProvider;
            _logger = logger;
            _sessionService = sessionConsumerService;
            _stringLocalizer = stringLocalizer;
            _userSettingsWriterService = userSettingsWriterService;
            _applicationLocaleOptions = applicationLocaleOptionsAccessor.Value;
            _playerUserOptions = playerUserOptionsAccessor.Value;

            // Also decides whether ExtraParameters is passed on at all in Play.
            AdvancedSettingsVisible = playerOptionsAccessor.Value.ShowAdvancedSettings;
        }

        public override void OnDialogClosed()
        {
        }

        /// <summary>
        /// Order matters: VR fields are set before run modes and saved extra parameters, and
        /// StartsExpanded is computed from the already sanitized value.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            Title = _stringLocalizer.GetString("PlayForm_Title");
            IsCloseable = true;

            AvatarName = _claimsPrincipalProvider.ClaimsPrincipal.GetDisplayName();

            SetupVrOptions();

            await TryToSetRunModes();

            ExtraParameters = _playerUserOptions.ExtraParameters;
            // Saved text that was only "--igloo" sanitizes to empty, so the section starts
            // collapsed.
            StartsExpanded = !string.IsNullOrEmpty(ExtraParameters);

            PositiveButton = _stringLocalizer.GetString("PlayForm_StartSession");
            NegativeButton = _stringLocalizer.GetString("General_Cancel");
        }

        private void SetupVrOptions()
        {
            if (_applicationBrandProvider.IsIglooPlayer())
            {
                SetupIglooVrOptions();

                return;
            }

            SetupPlayerVrOptions();
        }

        private void SetupIglooVrOptions()
        {
            //Not even an option
            IsVRSelectionVisible = false;

            // Force desktop mode
            IsVR = false;
            // -1 is never sent, because Play copies HandTracker only when IsVR is true.
            HandTracker = -1;
        }

        private void SetupPlayerVrOptions()
        {
            IsVRSelectionVisible = true;
            // Saved values win; a missing one falls back to VR on or hand tracker 0.
            if (_playerUserOptions.IsVR.HasValue)
            {
                IsVR = _playerUserOptions.IsVR.Value;
            }
            else
            {
                //Default True
                IsVR = true;
            }

            if (_playerUserOptions.HandTracker.HasValue)
            {
                HandTracker = _playerUserOptions.HandTracker.Value;
            }
            else
            {
                //Default disable
                HandTracker = 0;
            }
        }

        [RelayCommand]
        private async Task Play()
        {
            // The chosen run mode's arguments, or null for the Default entry or no selection.
            var additionalParameters = SelectedRunMode?.Item2;

            // Awaited before the dialog closes; write failures are logged inside, so Play still
            // proceeds.
            await CheckAndSaveConfig(CancellationToken.None);

            var playFormData = new PlayFormData()
            {
                IsVR = IsVR,
                AvatarName = AvatarName,
                ExtraParameters = AdvancedSettingsVisible ? ExtraParameters : string.Empty
            };

            //Hardcoded values
            if (_applicationBrandProvider.IsIglooPlayer())
            {
                // Prefix plus Trim, e.g. "" becomes "--igloo" and "-x" becomes "--igloo -x".
                playFormData.ExtraParameters = $"--igloo {playFormData.ExtraParameters}".Trim();
            }

            // Run-mode arguments go last, separated by a space, e.g. "-x" plus "-mode a" gives "-x
            // -mode a".
            if (!string.IsNullOrEmpty(additionalParameters))
            {
                if (playFormData.ExtraParameters != null)
                {
                    playFormData.ExtraParameters = $"{playFormData.ExtraParameters} {additionalParameters}";
                }
                else
                {
                    playFormData.ExtraParameters = additionalParameters;
                }
            }

            // In desktop mode HandTracker keeps PlayFormData's own default.
            if (IsVR)
            {
                playFormData.HandTracker = HandTracker;
            }

            // The caller reads the form data back under this key.
            var dialogResult = new DialogResult(ButtonResult.OK, new DialogParameters()
            {
                { "PlayFormDataParameterName", playFormData }
            });

            RaiseRequestClose(dialogResult);
        }

        private async Task TryToSetRunModes()
        {
            // Looks up metadata for the application and version of the current session.
            var applicationMetadata = _applicationsFileService.GetMetadata(
                _sessionService.Session.Application.Identifier,
                _sessionService.Session.Application.Version);

            // The title is formatted with the application's name.
            RunModesTitle = _stringLocalizer.GetString("PlayForm_RunModes", applicationMetadata.Name);

            if (applicationMetadata.RunModes != null)
            {
                var runModes = new List<Tuple<string, string?>>();

                // Resolved for the "Player" context; each result supplies a localized name and its
                // arguments.
                var resolvedRunModes = applicationMetadata.ResolveRunModes("Player");

                foreach (var applicationRunMode in resolvedRunModes)
                {
                    // The current UI culture is tried, with the configured default locale passed
                    // as the fallback.
                    var displayName = applicationRunMode.GetDisplayName(
                        _cultureInfoProvider.CurrentUICulture.Name,
                        _applicationLocaleOptions.DefaultLocale);

                    if (string.IsNullOrEmpty(displayName))
                    {
                        // A null name becomes empty so the tuple's display text is never null.
                        displayName = string.Empty;
                    }

                    runModes.Add(new(displayName, applicationRunMode.Arguments));
                }

                // A localized Default entry with null arguments is always first, e.g. two resolved
                // modes give three entries.
                RunModes = [
                    new(_stringLocalizer.GetString("PlayForm_Default"), null),
                    ..runModes
                ];
            }

            // With no run modes in the metadata, RunModes is not assigned here and the selection
            // is whatever its first entry is, or null.
            SelectedRunMode = RunModes?.FirstOrDefault();
        }

        private async Task CheckAndSaveConfig(CancellationToken cancellationToken)
        {
            // The write is skipped only when all three saved values exist and match exactly; any
            // null saved value forces a write, so the first Play always saves.
            if (_playerUserOptions.IsVR is not null
                && IsVR == _playerUserOptions.IsVR.Value
                && _playerUserOptions.HandTracker is not null
                && HandTracker == _playerUserOptions.HandTracker.Value
                && _playerUserOptions.ExtraParameters is not null
                && string.Equals(ExtraParameters, _playerUserOptions.ExtraParameters, StringComparison.Ordinal))
            {
                return;
            }

            // In-memory options are updated before the write, so they become the new baseline even
            // if the file write fails.
            _playerUserOptions.IsVR = IsVR;
            _playerUserOptions.HandTracker = HandTracker;
            _playerUserOptions.ExtraParameters = ExtraParameters;

            try
            {
                await _userSettingsWriterService.WritePlayerSettings(new PlayerUserOptions
                {
                    IsVR = IsVR,
                    HandTracker = IsVR ? HandTracker : null,
                    ExtraParameters = ExtraParameters
                }, cancellationToken);
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed so launching is not blocked by a settings
                // write.
                _logger.LogError(ex, "Could not save user settings file");
            }
        }

        private static string SanitizeExtraParameters(string value)
        {
            // Removes every occurrence with a case-sensitive match, so "--IGLOO" is left as typed.
            return value.Replace("--igloo", string.Empty, StringComparison.Ordinal);
        }
    }
}
