/*
 * Contract for watching hub connections and queuing them by id for abort.
 */
using Microsoft.AspNetCore.SignalR;

namespace Lorronix.Library.Services.Communication;

public interface IConnectionAbortService
{
    void InitConnectionMonitoring(HubCallerContext context);

    void Abort(string connectionId);
}
