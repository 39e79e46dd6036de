/*
 * Runs each action at once, synchronously, on the calling thread.
 */
namespace Networking.Server;

public class Dispatcher : IDispatcher
{
    public void Invoke(Action action)
    {
        action();
    }
}
