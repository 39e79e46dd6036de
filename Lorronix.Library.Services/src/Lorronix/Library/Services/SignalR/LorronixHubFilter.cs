/*
 * Publishes each hub invocation's caller context through the accessor while the hub method runs,
 * then clears it.
 */
using Microsoft.AspNetCore.SignalR;

namespace Lorronix.Library.Services.SignalR;

public class LorronixHubFilter(IHubCallerContextAccessor callerContextAccessor) : IHubFilter
{
    public async ValueTask<object?> InvokeMethodAsync(HubInvocationContext invocationContext, Func<HubInvocationContext, ValueTask<object?>> next)
    {
        callerContextAccessor.HubCallerContext = invocationContext.Context;

        try
        {
            return await next(invocationContext);
        }
        finally
        {
            // Clearing in finally means a hub method that throws still leaves no stale context
            // behind.
            callerContextAccessor.HubCallerContext = null;
        }
    }
}
