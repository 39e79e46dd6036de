/*
 * Gathers the values shown as the global configuration. The constructor passes the environment and
 * each injected options object, one after another, to ObjectTools.ReadProperties together with one
 * shared dictionary. GetData then hands that dictionary to the base configuration service.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Prism.Services.Dialogs;
using Lorronix.Applications.Configuration;
using Lorronix.Applications.Updates;
using Lorronix.Applications.Wpf.Configuration;
using Lorronix.Library.Content.Nextcloud;
using Lorronix.Library.Core.Communication;
using Lorronix.Library.Core.Environments;
using Lorronix.Library.Core.Localization;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.File.Files;
using Lorronix.Library.Sessions.Configuration;
using Lorronix.Player.Library.CommandLine;
using Lorronix.Player.Library.Configuration;

namespace Lorronix.Player.Library.Wpf.Configuration;

/// <summary>
/// Represents the global configuration service.
/// </summary>
public class PlayerConfigurationService : Lorronix.Applications.Wpf.Configuration.ConfigurationService
{
    /// <summary>
    /// Ordinal keys give a sorted order that does not depend on culture. The dictionary is filled
    /// once in the constructor and shared by every call to GetData.
    /// </summary>
    protected IDictionary<string, string> Data { get; } = new SortedDictionary<string, string>(StringComparer.Ordinal);

    public PlayerConfigurationService(IDialogService dialogService, IEnvironment environment,
        IOptions<ApplicationLocaleOptions> applicationLocaleOptionsAccessor, IOptions<ApplicationUpdatesConfiguration> applicationUpdatesConfigurationAccessor,
        IOptions<CommunicationConfiguration> communicationConfigurationAccessor, IOptions<CommunicationOptions> communicationOptionsAccessor,
        IOptions<ConfigurationOptions> configurationOptionsAccessor, IOptions<FileOptions> fileOptionsAccessor,
        IOptions<NextcloudOptions> nextcloudOptionsAccessor, IOptions<PlayerCommandLineOptions> playerCommandLineOptionsAccessor,
        IOptions<PlayerOptions> playerOptionsAccessor,
        IOptions<SessionServiceOptions> sessionServiceOptionsAccessor, IStringLocalizer stringLocalizer)
        : base(dialogService, configurationOptionsAccessor, stringLocalizer)
    {
        // _stringLocalizer belongs to the base class and is already set, because the base
        // constructor runs before this body.
        Title = _stringLocalizer.GetString("Configuration_GlobalConfiguration");

        // Ten sources are read into the same dictionary in this order. If two of them produce the
        // same key, which value remains depends on how ReadProperties writes into Data.
        ObjectTools.ReadProperties(applicationLocaleOptionsAccessor.Value, Data);
        ObjectTools.ReadProperties(applicationUpdatesConfigurationAccessor.Value, Data);
        ObjectTools.ReadProperties(communicationConfigurationAccessor.Value, Data);
        ObjectTools.ReadProperties(communicationOptionsAccessor.Value, Data);
        // The environment is passed directly rather than through an options accessor.
        ObjectTools.ReadProperties(environment, Data);
        ObjectTools.ReadProperties(fileOptionsAccessor.Value, Data);
        ObjectTools.ReadProperties(nextcloudOptionsAccessor.Value, Data);
        ObjectTools.ReadProperties(playerCommandLineOptionsAccessor.Value, Data);
        ObjectTools.ReadProperties(playerOptionsAccessor.Value, Data);
        ObjectTools.ReadProperties(sessionServiceOptionsAccessor.Value, Data);
    }

    /// <inheritdoc />
    protected override IDictionary<string, string> GetData()
    {
        // Returns the live instance, not a copy, so any change a caller makes is seen by later
        // callers.
        return Data;
    }
}
