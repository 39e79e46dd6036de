/*
 * Runs an action on whatever context the implementation chooses.
 */
namespace Networking
{
    public interface IDispatcher
    {
        void Invoke(Action action);
    }
}
