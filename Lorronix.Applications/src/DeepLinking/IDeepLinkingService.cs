/*
 * Provides the scheme, the URI and the session-join URL template, and tracks which message ids
 * have been processed.
 */
namespace Lorronix.Applications.DeepLinking;

public interface IDeepLinkingService
{
    string Scheme { get; }

    Uri Uri { get; }

    string JoinSessionUrlTemplate { get; }

    bool IsProcessed(string messageId);

    void Process(string messageId);
}
