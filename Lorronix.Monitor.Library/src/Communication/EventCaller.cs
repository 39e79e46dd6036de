/*
 * Counts down: calls the callback the given number of times with the remaining count, then waits
 * after each call. For example, times 3 gives 2, 1 and 0 with a delay after each; zero or fewer
 * does nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Monitor.Library.Communication
{
    internal static class EventCaller
    {
        public static async Task Call(int times, int millisecondsDelay, Action<int> callback, CancellationToken cancellationToken)
        {
            for (int i = 0; i < times; i++)
            {
                callback(times - i - 1);
                await Task.Delay(millisecondsDelay, cancellationToken);
            }
        }
    }
}
