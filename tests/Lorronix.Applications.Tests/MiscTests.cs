/*
 * Exercises several player services: deep-link reading of launch arguments, localized texts and
 * culture switching, the once-per-version changelog, and building and parsing command lines. Each
 * host-based test asks StandIns for a player host, passing configuration values and extra
 * registrations, and resolves the services from it. Tests that switch culture restore en-US in a
 * finally block, so a failed assertion does not leave the switched culture behind for later tests.
 */
using System.Globalization;
using CommandLine;
using Lorronix.Applications.Changelog;
using Lorronix.Applications.CommandLine;
using Lorronix.Applications.DeepLinking;
using Lorronix.Applications.Localization;
using Lorronix.Applications.Unity;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.File.UserSettings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace Lorronix.Applications.Tests;

[Collection(nameof(StandIns))]
public class MiscTests(StandIns standIns)
{
    [Fact]
    public async Task Join_session_link_in_the_first_argument_is_read_once()
    {
        // Builds the configuration for one run: the argument becomes the first launch argument,
        // and the template's {0} slot takes the session id.
        Dictionary<string, string?> Link(string argument) => new()
        {
            ["DeepLinking:Args:0"] = argument,
            ["DeepLinking:Scheme"] = "lorronix",
            ["DeepLinking:JoinSessionUrlTemplate"] = "lorronix://joinSession?Id={0}",
        };
        Action<IServiceCollection, Microsoft.Extensions.Configuration.IConfiguration> register = (services, configuration) =>
        {
            services.AddDeepLinkingConfiguration(configuration);
            services.AddDeepLinking();
        };
        // The scheme is uppercase here, yet session 42 is still read, so the scheme comparison
        // ignores case.
        using var host = await standIns.Player(Link("LORRONIX://joinSession?Id=42"), register);
        var deepLinking = host.Services.GetRequiredService<IDeepLinkingService>();

        Assert.True(deepLinking.JoinSessionRequested(out var sessionId));
        Assert.Equal("42", sessionId);
        Assert.Equal("lorronix://joinSession?Id=7", deepLinking.CreateJoinSessionUri("7"));
        // The processed flag starts false and stays true after processing, which lets callers
        // handle the link only once.
        Assert.False(deepLinking.IsJoinSessionRequestedMessageProcessed());
        deepLinking.ProcessJoinSessionRequestedMessage();
        Assert.True(deepLinking.IsJoinSessionRequestedMessageProcessed());

        // Each of these is rejected for a different reason: a wrong scheme, a missing Id, and a
        // plain option instead of a link.
        foreach (var other in new[] { "https://joinSession?Id=42", "lorronix://joinSession", "--machineName" })
        {
            using var otherHost = await standIns.Player(Link(other), register);
            Assert.False(otherHost.Services.GetRequiredService<IDeepLinkingService>().JoinSessionRequested(out _));
        }
    }

    [Fact]
    public async Task Texts_follow_the_chosen_culture_and_an_unknown_one_falls_back_to_the_default()
    {
        using var host = await standIns.Player();
        var localization = host.Services.GetRequiredService<ILocalizationService>();
        var localizer = host.Services.GetRequiredService<IStringLocalizer>();
        try
        {
            // The host starts in es-ES, so known keys come back in Spanish.
            Assert.Equal(("es-ES", "Sí", "Error al crear la sesión"), (localization.CurrentCulture.Name, localizer["General_Yes"].Value, localizer["Session_CreateSessionError"].Value));
            // A text with no Spanish translation falls back to the neutral (English) one.
            Assert.Equal("The application path could not be found. Try the verification or download process again.", localizer["Content_ApplicationPathNotFoundError"].Value);

            localization.SetCurrentCulture("eu-ES");
            Assert.Equal("Bai", localizer["General_Yes"].Value);
            // An unknown culture falls back to the given en-US, and the texts follow that
            // fallback.
            CultureSwitcher.Switch("xx-unknown", "en-US");
            Assert.Equal(("en-US", "Yes"), (CultureInfo.CurrentUICulture.Name, localizer["General_Yes"].Value));
        }
        finally
        {
            CultureSwitcher.Switch("en-US", "en-US");
        }
    }

    [Fact]
    public async Task Changelog_in_the_current_culture_is_shown_once_per_version()
    {
        using var host = await standIns.Player(new()
        {
            ["Changelog:AssemblyName"] = "Lorronix.Applications.Tests",
            ["Changelog:ChangelogResourcePath"] = "Changelog.CHANGELOG.{0}.md",
        }, (services, configuration) =>
        {
            services.ConfigureChangelogServices(configuration);
            // This registration comes after ConfigureChangelogServices, so resolving the single
            // IChangelogService yields ShownChangelog, because the last registration wins.
            services.AddSingleton<IChangelogService, ShownChangelog>();
        });
        var changelog = (ShownChangelog)host.Services.GetRequiredService<IChangelogService>();
        // The localization service is only resolved, so it is created before the changelog is
        // shown; the result is discarded.
        host.Services.GetRequiredService<ILocalizationService>();
        try
        {
            Assert.False(changelog.ChangelogShownForCurrentVersion());

            await changelog.ShowChangelog(default);

            // The resource path template receives the current culture, so the Spanish changelog
            // embedded in the test assembly is the one shown.
            Assert.Equal("# Novedades\n- Primera versión\n", changelog.Shown);
            Assert.True(changelog.ChangelogShownForCurrentVersion());
            // Showing the changelog saves the current version under the Changelog user setting,
            // which is what makes the check above turn true.
            var saved = await host.Services.GetRequiredService<IUserSettingReaderService>().Read<ChangelogUserOptions>("Changelog", default);
            Assert.Equal(host.Services.GetRequiredService<IVersionProvider>().GetVersion().ToString(), saved!.LastShownChangelogVersion);
        }
        finally
        {
            CultureSwitcher.Switch("en-US", "en-US");
        }
    }

    [Fact]
    public void Launch_arguments_are_built_in_order_and_required_ones_are_enforced()
    {
        var parameters = new Dictionary<string, object>
        {
            ["EnvironmentName"] = "Production", ["NetworkingHost"] = "net:5000", ["Invisible"] = true, ["Locale"] = "es-ES",
            ["MachineName"] = "Room 1", ["AvatarName"] = "Jo Ann", ["ExtraParameters"] = "-force-d3d11", ["Tracker"] = "0", ["RoomPlayer"] = false,
        };

        // The output order differs from the dictionary order, so the builder imposes its own
        // order. Values with spaces are quoted, a true flag is written bare, the false RoomPlayer
        // is left out, and ExtraParameters is copied verbatim.
        Assert.Equal("--avatarName \"Jo Ann\" --environmentName Production -force-d3d11 --networkingHost net:5000 --invisible --locale es-ES --machineName \"Room 1\" --tracker 0",
            new Arguments().Build(parameters));
        parameters.Remove("Locale");
        // Removing only Locale makes Build throw, so the locale is a required parameter.
        Assert.Throws<InvalidOperationException>(() => new Arguments().Build(parameters));

        var options = ((Parsed<CommandLineOptions>)Parser.Default.ParseArguments<CommandLineOptions>(["--machineName", "Room 1", "--allowMultipleInstances"])).Value;
        // An option that is not passed, ConfigurationPath, parses to null.
        Assert.Equal(("Room 1", true, null), (options.MachineName, options.AllowMultipleInstances, options.ConfigurationPath));
    }

    /// <summary>
    /// An empty subclass, used only to construct the builder in the test.
    /// </summary>
    private sealed class Arguments : UnityArgumentsBuilder;

    private sealed class ShownChangelog(IChangelogContentProvider content, ILocalizationService localization, IOptions<ChangelogUserOptions> userOptions,
        IUserSettingsWriterService writer, IVersionProvider version) : ChangelogService(content, localization, userOptions, writer, version)
    {
        /// <summary>
        /// Records the content that the base service would have displayed.
        /// </summary>
        public string? Shown { get; private set; }

        protected override Task ShowChangelogView(string changelogContent, CancellationToken cancellationToken)
        {
            Shown = changelogContent;
            return Task.CompletedTask;
        }
    }
}
