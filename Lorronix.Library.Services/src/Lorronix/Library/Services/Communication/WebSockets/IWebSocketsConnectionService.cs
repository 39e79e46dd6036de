/*
 * Contract for a registry mapping connection ids to WebSocket instances, with add, lookup,
 * enumeration with exclusions, and removal.
 */
using System.Net.WebSockets;

namespace Lorronix.Library.Services.Communication.WebSockets;

public interface IWebSocketsConnectionService
{
    bool Add(string connectionId, WebSocket webSocket);
    bool Contains(string connectionId);
    IEnumerable<WebSocket> Get();
    IEnumerable<WebSocket> Get(IEnumerable<string> excludedConnectionIds);
    WebSocket Get(string connectionId);
    bool Remove(string connectionId);
}
