/*
 * Builds a HubConnection for a name and URI from the shared HubClientOptions and from per-name
 * configuration actions. Create assembles the builder. The builder then calls
 * ConfigureHttpConnection and ConfigureLogging with the same name, and each of these runs the
 * default-name actions first, then the actions registered for that name.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Lorronix.Communication.Protocols.SignalR;

internal sealed class HubConnectionFactory : IHubConnectionFactory
{
    private readonly IOptionsMonitor<HubConnectionFactoryOptions> _hubConnectionFactoryOptionsMonitorAccessor;
    private readonly IServiceProvider _serviceProvider;
    private readonly HubClientOptions _hubClientOptions;

    public HubConnectionFactory(
        IOptions<HubClientOptions> hubClientOptionsAccessor,
        IOptionsMonitor<HubConnectionFactoryOptions> hubConnectionFactoryOptionsMonitorAccessor,
        IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _hubConnectionFactoryOptionsMonitorAccessor = hubConnectionFactoryOptionsMonitorAccessor;
        _hubClientOptions = hubClientOptionsAccessor.Value;
    }

    public HubConnection Create(string name, Uri? uri)
    {
        var hubConnectionBuilder = new HubConnectionBuilder()
            .WithUrl(uri!, options => ConfigureHttpConnection(name, options))
            .ConfigureLogging(loggingBuilder => ConfigureLogging(name, loggingBuilder))
            .AddJsonProtocol();

        // Automatic reconnect is enabled only when the flag is true and a delay list exists. The
        // list gives the wait before each reconnect attempt.
        if (_hubClientOptions.AutomaticReconnect == true && _hubClientOptions.ReconnectDelays is not null)
        {
            hubConnectionBuilder.WithAutomaticReconnect(_hubClientOptions.ReconnectDelays);
        }

        if (_hubClientOptions.KeepAliveInterval is not null)
        {
            // Option values are in seconds, so a KeepAliveInterval of 15 becomes a 15-second ping
            // interval.
            hubConnectionBuilder.WithKeepAliveInterval(TimeSpan.FromSeconds((double)_hubClientOptions.KeepAliveInterval!));
        }

        if (_hubClientOptions.ServerTimeout is not null)
        {
            hubConnectionBuilder.WithServerTimeout(TimeSpan.FromSeconds((double)_hubClientOptions.ServerTimeout * HubClientOptions.ServerTimeoutMultiplier));
        }

        // Stateful reconnect is turned on whatever the options say.
        hubConnectionBuilder.WithStatefulReconnect();

        return hubConnectionBuilder.Build();
    }

    internal void ConfigureHttpConnection(string name, HttpConnectionOptions httpConnectionOptions)
    {
        // The first lookup gets the options for Options.DefaultName, the empty name that the
        // Defaults registrations use, so default actions run before the ones for this name.
        var namedHubConnectionFactoryOptions = _hubConnectionFactoryOptionsMonitorAccessor.Get(Options.DefaultName);
        var hubConnectionFactoryOptions = _hubConnectionFactoryOptionsMonitorAccessor.Get(name);

        // The proxy step runs before every registered action, so any of them can overwrite what it
        // sets.
        httpConnectionOptions.TryToSetupProxy(name, _serviceProvider);

        foreach (Action<HttpConnectionOptions> httpConnectionOptionsAction in namedHubConnectionFactoryOptions.HttpConnectionOptionsActions.Concat(hubConnectionFactoryOptions.HttpConnectionOptionsActions).ToArray())
        {
            httpConnectionOptionsAction(httpConnectionOptions);
        }
    }

    /// <summary>
    /// Uses the same default-then-named order as ConfigureHttpConnection, applied to the
    /// connection's logging builder.
    /// </summary>
    internal void ConfigureLogging(string name, ILoggingBuilder loggingBuilder)
    {
        var namedHubConnectionFactoryOptions = _hubConnectionFactoryOptionsMonitorAccessor.Get(Options.DefaultName);
        var hubConnectionFactoryOptions = _hubConnectionFactoryOptionsMonitorAccessor.Get(name);

        foreach (Action<ILoggingBuilder> loggingBuilderAction in namedHubConnectionFactoryOptions.LoggingBuilderActions.Concat(hubConnectionFactoryOptions.LoggingBuilderActions).ToArray())
        {
            loggingBuilderAction(loggingBuilder);
        }
    }
}
