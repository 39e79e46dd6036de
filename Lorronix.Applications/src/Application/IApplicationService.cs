/*
 * Starts the application asynchronously, cancellable through the given token.
 */
namespace Lorronix.Applications.Application;

public interface IApplicationService
{
    Task Start(CancellationToken cancellationToken);
}
