/*
 * Holds the settings for reaching the server: protocols, ports, hub endpoint, keep-alive and
 * reconnect timing, autodiscovery search terms and updates endpoint. Data annotations mark most of
 * them Required, so these must be present whenever the options are validated.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http.Connections;


namespace Lorronix.Monitor.Library.Configuration;

[ExcludeFromCodeCoverage]
public class CommunicationOptions
{
  [Required]
  public string? ServerProtocol { get; set; } = null!;
  /// <summary>
  /// ServerHost and ServerPort carry no Required attribute, so they may stay null.
  /// </summary>
  public string? ServerHost { get; set; }
  public int? ServerPort { get; set; }
  [Required]
  public string? NetworkingServerProtocol { get; set; } = null!;
  [Required]
  public int? NetworkingServerPort { get; set; }
  [Required]
  public string? ServerHubEndpoint { get; set; } = null!;
  [Required]
  public int? KeepAliveInterval { get; set; } = null!;
  [Required]
  public int? ConnectionTimeout { get; set; } = null!;
  [Required]
  public int? InitialReconnectDelay { get; set; } = null!;
  /// <summary>
  /// Transports is optional as well, unlike the other timing and reconnect values around it.
  /// </summary>
  public HttpTransportType? Transports { get; set; } = null!;
  [Required]
  public bool? AutomaticReconnect { get; set; }
  [Required]
  public int[] ReconnectDelays { get; set; } = null!;
  [Required]
  public int? ServerTimeout { get; set; } = null!;
  [Required]
  public string? AutodiscoveryDeviceTypeNamespace { get; set; } = null!;
  [Required]
  public string? AutodiscoveryDeviceType { get; set; } = null!;
  /// <summary>
  /// AutoDiscover reads this with a null-forgiving .Value as the wait span between failed scan
  /// rounds and before retries, so a missing value fails there.
  /// </summary>
  [Required]
  public int? AutodiscoverySpan { get; set; } = null!;
  [Required]
  public float? BatterySpan { get; set; }
  [Required]
  public string? UpdatesEndpoint { get; set; } = null!;

}
