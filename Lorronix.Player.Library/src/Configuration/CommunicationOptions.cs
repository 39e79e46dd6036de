using Microsoft.AspNetCore.Http.Connections;
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Player.Library.Configuration;

/// <summary>
/// Communication configuration.
/// </summary>
public class CommunicationOptions
{
    /// <summary>
    /// The keep alive interval in seconds.
    /// </summary>
    [Required]
    public int? KeepAliveInterval { get; set; }

    /// <summary>
    /// The connection timeout in seconds.
    /// </summary>
    [Required]
    public int? ConnectionTimeout { get; set; }

    /// <summary>
    /// The initial reconnect delay in seconds.
    /// </summary>
    [Required]
    public int? InitialReconnectDelay { get; set; }

    /// <summary>
    /// The allowed transports.
    /// </summary>
    public HttpTransportType? Transports { get; set; }

    /// <summary>
    /// Use automatic reconnect.
    /// </summary>
    [Required]
    public bool? AutomaticReconnect { get; set; }

    /// <summary>
    /// The delays for staged reconnections in seconds.
    /// </summary>
    [Required]
    public int[] ReconnectDelays { get; set; } = null!;

    /// <summary>
    /// The server timeout for reconnect in seconds.
    /// </summary>
    [Required]
    public int? ServerTimeout { get; set; }
}
