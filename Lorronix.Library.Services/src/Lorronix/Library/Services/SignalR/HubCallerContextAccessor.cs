using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.SignalR;

namespace Lorronix.Library.Services.SignalR;

[ExcludeFromCodeCoverage]
internal sealed class HubCallerContextAccessor : IHubCallerContextAccessor
{
    /// <summary>
    /// Static so every accessor instance shares one flow; AsyncLocal keeps each invocation's
    /// context with its own async flow.
    /// </summary>
    private static readonly AsyncLocal<HubCallerContextHolder> s_hubCallerContextCurrent = new();

    public HubCallerContext? HubCallerContext
    {
        get
        {
            return s_hubCallerContextCurrent.Value?.Context;
        }
        set
        {
            // Clearing the shared holder also empties it for any execution context that captured
            // it, so background work cannot keep a finished call's context.
            var holder = s_hubCallerContextCurrent.Value;
            if (holder is not null)
            {
                // Clear current HubCallerContext trapped in the AsyncLocals, as its done.
                holder.Context = null;
            }

            if (value is not null)
            {
                // Use an object indirection to hold the HubCallerContext in the AsyncLocal,
                // so it can be cleared in all ExecutionContexts when its cleared.
                s_hubCallerContextCurrent.Value = new HubCallerContextHolder { Context = value };
            }
        }
    }

    private sealed class HubCallerContextHolder
    {
        public HubCallerContext? Context;
    }
}
