/*
 * Offers an ordinary exit and a forced exit of the application.
 */
namespace Lorronix.Applications.Application;

public interface IApplicationExitService
{
    void Exit();

    void ForceExit();
}
