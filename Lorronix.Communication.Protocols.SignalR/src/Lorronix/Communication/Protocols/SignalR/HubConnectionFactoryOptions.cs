/*
 * Per-name lists of configuration actions. The IConfigureOptions registrations in
 * ServiceCollectionExtensions fill them, and HubConnectionFactory replays them in list order for
 * each new connection.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.Extensions.Logging;

namespace Lorronix.Communication.Protocols.SignalR;

public class HubConnectionFactoryOptions
{
    public IList<Action<HttpConnectionOptions>> HttpConnectionOptionsActions { get; } = new List<Action<HttpConnectionOptions>>();

    public IList<Action<ILoggingBuilder>> LoggingBuilderActions { get; } = new List<Action<ILoggingBuilder>>();
}
