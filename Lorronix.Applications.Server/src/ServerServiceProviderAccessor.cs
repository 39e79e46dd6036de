/*
 * Holds the server's service provider, which stays null until ApplicationServer.Configure assigns
 * it.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Server;

[ExcludeFromCodeCoverage]
internal sealed class ServerServiceProviderAccessor : IServerServiceProviderAccessor
{
    public IServiceProvider? ServiceProvider { get; set; }
}
