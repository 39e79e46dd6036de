/*
 * Backs the about dialog. The constructor reads the application name and version once. When the
 * dialog opens, OnDialogOpened fills in the title, close-button text, markdown style and a
 * localized markdown body. The body's resource key depends on a brand check, and the application
 * title and three links from the options are formatted into it. The positive command closes the
 * dialog with OK, Advanced closes it and then opens the global configuration dialog, and
 * ShowChangelog hands off to the changelog service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Prism.Services.Dialogs;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Lorronix.Applications.Brand;
using Lorronix.Applications.Changelog;
using Lorronix.Applications.Configuration;
using Lorronix.Applications.Wpf.Dialogs;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Wpf;
using Lorronix.Player.Library.Configuration;

namespace Lorronix.Player.Application.ViewModels
{
    [ExcludeFromCodeCoverage]
    public partial class AboutViewModel : DialogBaseViewModel
    {
        private readonly IApplicationBrandProvider _applicationBrandProvider;
        private readonly IChangelogService _changelogService;
        private readonly IConfigurationService _configurationService;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly AboutOptions _aboutOptions;

        [ObservableProperty]
        public partial string MarkdownText { get; set; }

        [ObservableProperty]
        public partial Style MarkdownStyle { get; set; }

        [ObservableProperty]
        public partial string ApplicationName { get; set; }

        [ObservableProperty]
        public partial Version Version { get; set; }

        /// <summary>
        /// The expression body builds a new RelayCommand on every read of the property, so each
        /// binding gets its own instance.
        /// </summary>
        public override ICommand PositiveCommand => new RelayCommand(() =>
        {
            RaiseRequestClose(new DialogResult(ButtonResult.OK));
        });

        public AboutViewModel
        (
            IApplicationBrandProvider applicationBrandProvider,
            IChangelogService changelogService,
            IConfigurationService configurationService,
            IOptions<AboutOptions> aboutOptionsAccessor,
            IStringLocalizer stringLocalizer,
            IVersionProvider versionProvider
        )
        {
            _applicationBrandProvider = applicationBrandProvider;
            _changelogService = changelogService;
            _configurationService = configurationService;
            _stringLocalizer = stringLocalizer;
            // The options value is taken once here, so later reads use these same settings.
            _aboutOptions = aboutOptionsAccessor.Value;

            ApplicationName = _applicationBrandProvider.GetApplicationName();
            // Only the version provider is null-checked; a null provider leaves Version null,
            // while a null brand provider would fail on the line above.
            if (versionProvider != null)
            {
                Version = versionProvider.GetVersion();
            }
        }

        public override void OnDialogClosed()
        {
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            Title = string.Empty;
            IsCloseable = true;
            MarkdownStyle = ResourceUtility.GetStyleFromResource("/Lorronix.Library.Wpf;component/Styles/MarkdownStyles.xaml");
            // The brand check picks one of two resource keys, and the four arguments fill that
            // string's placeholders in order: title, docs link, app guides link, academy link.
            MarkdownText = _stringLocalizer.GetString
            (
                _applicationBrandProvider.IsIglooPlayer() ? "Configuration_AboutContentIgloo" : "Configuration_AboutContent",
                _applicationBrandProvider.GetApplicationTitle(),
                _aboutOptions.DocsLink,
                _aboutOptions.AppGuidesLink,
                _aboutOptions.AcademyLink
            );
            PositiveButton = _stringLocalizer.GetString("General_Close");
        }

        [RelayCommand]
        private void Advanced()
        {
            // The close request for this dialog is raised before the configuration dialog is
            // shown, so the two happen in that order.
            RaiseRequestClose(new DialogResult(ButtonResult.OK));
            _configurationService.ShowGlobalConfigurationDialog();
        }

        [RelayCommand]
        private async Task ShowChangelog()
        {
            // Passes the default value for the service's parameter rather than a caller-supplied
            // one.
            await _changelogService.ShowChangelog(default);
        }
    }
}
