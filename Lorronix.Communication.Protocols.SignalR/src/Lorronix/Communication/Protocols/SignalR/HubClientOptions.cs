/*
 * Settings read by HubClient and HubConnectionFactory. A null keep-alive, server timeout or
 * transport leaves the SignalR setting as it is.
 */
using System;
using Microsoft.AspNetCore.Http.Connections;

namespace Lorronix.Communication.Protocols.SignalR;

public class HubClientOptions
{
    /// <summary>
    /// ServerTimeout is multiplied by this factor, so a value of 15 becomes 30 seconds.
    /// </summary>
    public const int ServerTimeoutMultiplier = 2;

    public int? ConnectionTimeout { get; set; }

    public int? KeepAliveInterval { get; set; }

    public int? ServerTimeout { get; set; }

    public HttpTransportType? Transports { get; set; }

    public bool? AutomaticReconnect { get; set; }

    public TimeSpan[]? ReconnectDelays { get; set; }

    public int MaximumMessageSize { get; set; } = 32 * 1024;
}
