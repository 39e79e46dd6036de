/*
 * Builds the argument string for launching a Unity process. It copies the caller's parameters and
 * adds values describing this machine, the host environment, the current session and the service
 * endpoints to contact. The combined dictionary is handed to the base builder, which produces the
 * final string. The session ID and networking host are read from the session consumer service each
 * time Build runs, while the other hosts come from options read once at construction.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Lorronix.Applications.Server.Configuration;
using Lorronix.Applications.Unity;
using Lorronix.Library.Content.Nextcloud;
using Lorronix.Library.Core.Environments;
using Lorronix.Library.Identity;
using Lorronix.Library.Sessions.Configuration;
using Lorronix.Library.Sessions.Services;
using System.Collections.Generic;
using System.Globalization;

namespace Lorronix.Player.Library.CommandLine;

internal sealed class PlayerUnityArgumentsBuilder : UnityArgumentsBuilder
{
    private readonly IEnvironment _environment;

    private readonly IHostEnvironment _hostEnvironment;

    private readonly ISessionConsumerService _sessionConsumerService;

    private readonly IdentityOptions _identityOptions;

    private readonly NextcloudOptions _nextcloudOptions;

    private readonly SessionServiceOptions _sessionServiceOptions;

    private readonly ServerCommunicationOptions _serverCommunicationOptions;

    public PlayerUnityArgumentsBuilder(IEnvironment environment,
                                       IHostEnvironment hostEnvironment,
                                       ISessionConsumerService sessionConsumerService,
                                       IOptions<IdentityOptions> identityOptionsAccessor,
                                       IOptions<NextcloudOptions> nextcloudOptionsAccessor,
                                       IOptions<SessionServiceOptions> sessionServiceOptionsAccessor,
                                       IOptions<ServerCommunicationOptions> serverCommunicationOptionsAccessor)
    {
        _environment = environment;
        _hostEnvironment = hostEnvironment;
        _sessionConsumerService = sessionConsumerService;
        _identityOptions = identityOptionsAccessor.Value;
        _nextcloudOptions = nextcloudOptionsAccessor.Value;
        _sessionServiceOptions = sessionServiceOptionsAccessor.Value;
        _serverCommunicationOptions = serverCommunicationOptionsAccessor.Value;
    }

    public override string Build(IDictionary<string, object> parameters)
    {
        // The copy uses ordinal, case-sensitive keys, and the initializer adds entries with Add. A
        // caller-supplied key equal to any added name therefore throws ArgumentException instead
        // of being overridden.
        IDictionary<string, object> extraParameters = new Dictionary<string, object>(parameters, StringComparer.Ordinal)
        {
            { "ArenaId", _environment.MachineName },
            { "EnvironmentName", _hostEnvironment.EnvironmentName },
            { "Invisible", false },
            { "Locale", CultureInfo.CurrentUICulture.Name },
            { "MachineName", _environment.MachineName },
            { "SessionId", _sessionConsumerService.Session.SessionId },
            { "ContentHost", _nextcloudOptions.Url.ToString() },
            { "IdentityHost", _identityOptions.Url.ToString() },
            { "NetworkingHost", _sessionConsumerService.Session.NetworkingHostUrl },
            { "SessionHost", _sessionServiceOptions.Url.ToString() },
            { "CommunicationHost", $"{_serverCommunicationOptions.Protocol}://{_serverCommunicationOptions.Url}:{_serverCommunicationOptions.Port}" },
        };
        return base.Build(extraParameters);
    }
}
