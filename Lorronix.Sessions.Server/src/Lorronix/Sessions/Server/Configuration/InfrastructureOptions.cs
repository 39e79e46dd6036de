/*
 * Holds an optional URL path base, which is null when not configured.
 */
namespace Lorronix.Sessions.Server.Configuration;

public class InfrastructureOptions
{
    public string? UrlPathBase { get; set; }
}
