/*
 * Reports whether editing is allowed overall and for one application identifier.
 */
namespace Lorronix.Applications.State
{
    public interface IPlayerStateProvider
    {
        bool CanEdit { get; }

        bool CanEditApplication(string identifier);
    }
}
