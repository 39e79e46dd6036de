/*
 * Gathers the player's bound option objects and the environment into one flat string-to-string
 * dictionary, which the ConfigurationService base class obtains through the GetData override. The
 * constructor unwraps each IOptions accessor once and passes the dialog service, configuration
 * options and localizer to the base. GetData then reads the properties of the eight stored objects
 * into a new dictionary on every call.
 */
namespace Lorronix.Player.Library;

using System;
using System.Collections.Generic;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Prism.Services.Dialogs;
using Lorronix.Applications.Configuration;
using Lorronix.Applications.Updates;
using Lorronix.Applications.Wpf.Configuration;
using Lorronix.Library.Content;
using Lorronix.Library.Core.Communication;
using Lorronix.Library.Core.Environments;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.File.Files;
using Lorronix.Library.Sessions.Configuration;
using Lorronix.Player.Library.CommandLine;
using Lorronix.Player.Library.Configuration;

internal sealed class PlayerConfigurationService : ConfigurationService
{
    /// <summary>
    /// Filled once in the constructor, so every GetData call reads these same instances.
    /// </summary>
    private readonly IEnvironment _environment;
    private readonly PlayerCommandLineOptions _commandLineOptions;
    private readonly PlayerOptions _playerOptions;
    private readonly CommunicationConfiguration _communicationConfiguration;
    private readonly UpdatesConfiguration _updatesConfiguration;
    private readonly FileOptions _fileOptions;
    private readonly SessionServiceOptions _sessionServiceOptions;
    private readonly CloudContentOptions _cloudContentOptions;

    public PlayerConfigurationService(IOptions<ConfigurationOptions> configurationOptionsAccessor,
        IOptions<PlayerCommandLineOptions> commandLineOptionsAccessor,
        IOptions<PlayerOptions> playerOptionsAccessor,
        IOptions<CommunicationConfiguration> communicationConfigurationAccessor,
        IOptions<UpdatesConfiguration> updatesConfigurationAccessor,
        IOptions<FileOptions> fileServiceConfigAccessor,
        IOptions<SessionServiceOptions> sessionServiceOptionsAccessor,
        IOptions<CloudContentOptions> cloudContentOptionsAccessor,
        IDialogService dialogService,
        IStringLocalizer stringLocalizer,
        IEnvironment environment)
        : base(dialogService, configurationOptionsAccessor, stringLocalizer)
    {
        this._environment = environment;
        this._commandLineOptions = commandLineOptionsAccessor.Value;
        this._playerOptions = playerOptionsAccessor.Value;
        this._communicationConfiguration = communicationConfigurationAccessor.Value;
        this._updatesConfiguration = updatesConfigurationAccessor.Value;
        this._fileOptions = fileServiceConfigAccessor.Value;
        this._sessionServiceOptions = sessionServiceOptionsAccessor.Value;
        this._cloudContentOptions = cloudContentOptionsAccessor.Value;

        // _stringLocalizer is set up by the base constructor, which runs before this body, so it
        // can already be used here.
        this.Title = this._stringLocalizer.GetString("Configuration_GlobalConfiguration");
    }

    protected override IDictionary<string, string> GetData()
    {
        // The ordinal comparer makes keys case-sensitive, so two names that differ only in case
        // stay separate entries.
        IDictionary<string, string> data = new Dictionary<string, string>(StringComparer.Ordinal);

        // All eight sources write into this one dictionary in this order. A new option type must
        // be injected, stored and read here before it appears in the data.
        ObjectTools.ReadProperties(this._commandLineOptions, data);
        ObjectTools.ReadProperties(this._communicationConfiguration, data);
        ObjectTools.ReadProperties(this._playerOptions, data);
        ObjectTools.ReadProperties(this._cloudContentOptions, data);
        ObjectTools.ReadProperties(this._environment, data);
        ObjectTools.ReadProperties(this._fileOptions, data);
        ObjectTools.ReadProperties(this._sessionServiceOptions, data);
        ObjectTools.ReadProperties(this._updatesConfiguration, data);

        // A fresh dictionary is built each time, so changing the returned one does not affect
        // later calls.
        return data;
    }
}
