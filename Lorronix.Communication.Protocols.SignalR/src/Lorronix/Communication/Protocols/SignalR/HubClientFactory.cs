/*
 * Creates named hub clients. Each client gets the shared options, a logger whose category is the
 * name, and a callback that captures the name and URI, so every Initialize builds a new
 * HubConnection for them.
 */
using System;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Communication.SignalR;

namespace Lorronix.Communication.Protocols.SignalR;

public class HubClientFactory(
    IHubConnectionFactory hubConnectionFactory,
    ILoggerFactory loggerFactory,
    IOptions<HubClientOptions> hubClientOptionsAccessor) : IHubClientFactory
{
    private readonly IHubConnectionFactory _hubConnectionFactory = hubConnectionFactory;
    private readonly ILoggerFactory _loggerFactory = loggerFactory;
    private readonly HubClientOptions _hubClientOptions = hubClientOptionsAccessor.Value;

    public IHubClient Create(string name, Uri? uri) => new HubClient(_hubClientOptions, () => (uri, _hubConnectionFactory.Create(name, uri)), _loggerFactory.CreateLogger(name));
}
