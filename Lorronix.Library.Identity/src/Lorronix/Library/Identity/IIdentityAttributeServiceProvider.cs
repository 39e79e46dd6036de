/*
 * Exposes the service container that an attribute provider carries, for use by extension methods.
 */
namespace Lorronix.Library.Identity;

public interface IIdentityAttributeServiceProvider
{
    IServiceProvider ServiceProvider { get; }
}
