using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Applications.Server.Configuration;

/// <summary>
/// Configure options for the communication client.
/// </summary>
public class ServerCommunicationOptions
{
    /// <summary>
    /// Gets or sets the protocol to open a client connection to the server.
    /// </summary>
    [Required]
    public string? Protocol { get; set; }

    /// <summary>
    /// Gets or sets the host to connect to the server.
    /// </summary>
    [Required]
    public string? Url { get; set; }

    /// <summary>
    /// Gets or sets the port to connect to the server.
    /// </summary>
    [Required]
    public int? Port { get; set; }

    /// <summary>
    /// Gets or sets the Uniform Resource Locator address of the application hub.
    /// </summary>
    [Required]
    public string? Hub { get; set; }

    /// <summary>
    /// Every [Required] member is checked by the generated ValidateServerCommunicationOptions
    /// validator when the options are validated.
    /// </summary>
    [Required]
    public string? StaticFilesPath { get; set; }

    /// <summary>
    /// Nullable so that a missing setting stays null and fails [Required], instead of binding
    /// silently to 0.
    /// </summary>
    [Required]
    public int? AppTimeoutInterval { get; set; }

    [Required]
    public int? KeepAliveInterval { get; set; }
}

[OptionsValidator]
public sealed partial class ValidateServerCommunicationOptions : IValidateOptions<ServerCommunicationOptions>;
