/*
 * Lists the networking server definitions grouped by version, and is empty by default.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Sessions.Server.Configuration;

public class NetworkingHostConfiguration
{
    [Required]
    public IList<NetworkingServerVersionDefinition> Versions { get; set; } = [];
}
