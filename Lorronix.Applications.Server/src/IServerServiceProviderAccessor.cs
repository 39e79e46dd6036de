/*
 * Holds a settable service provider; ClientConnectionHandler resolves scoped services from it.
 */
namespace Lorronix.Applications.Server;

public interface IServerServiceProviderAccessor
{
    IServiceProvider ServiceProvider { get; set; }
}
