/*
 * Creates a named hub client; the URI may be null.
 */
namespace Lorronix.Communication.SignalR;

public interface IHubClientFactory
{
    IHubClient Create(string name, Uri? uri);
}
