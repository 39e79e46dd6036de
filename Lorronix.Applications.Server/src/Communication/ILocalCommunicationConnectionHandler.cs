/*
 * Contract for handling a disconnect given the request, its connection id and a callback.
 */
using Microsoft.AspNetCore.Http;

namespace Lorronix.Applications.Server.Communication;

public interface ILocalCommunicationConnectionHandler
{
    Task HandleDisconnect(HttpContext httpContext, string connectionId, Func<Task> callback);
}
