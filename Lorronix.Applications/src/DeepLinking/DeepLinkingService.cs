/*
 * Reads the deep-link settings once, when constructed, and keeps its own record of message ids
 * that have been handled, so callers check IsProcessed before calling Process.
 */
using Microsoft.Extensions.Options;

namespace Lorronix.Applications.DeepLinking;

internal sealed class DeepLinkingService : IDeepLinkingService
{
    private readonly Dictionary<string, bool> _processedMessages = [];
    
    public string Scheme { get; }
    
    public Uri? Uri { get; }
    
    public string JoinSessionUrlTemplate { get; }

    public DeepLinkingService(IOptions<DeepLinkingOptions> deepLinkingOptionsAccessor)
    {
        Scheme = deepLinkingOptionsAccessor.Value.Scheme;

        if (deepLinkingOptionsAccessor.Value.Args is {Length: > 0} && 
            Uri.TryCreate(deepLinkingOptionsAccessor.Value.Args[0], 
                UriKind.Absolute, out var uri) && uri.Scheme.Equals(Scheme, 
                StringComparison.OrdinalIgnoreCase))
        {
            Uri = uri;
        }

        JoinSessionUrlTemplate = deepLinkingOptionsAccessor.Value.JoinSessionUrlTemplate;
    }

    public bool IsProcessed(string messageId)
    {
        return _processedMessages.ContainsKey(messageId);
    }

    public void Process(string messageId)
    {
        // Dictionary.Add throws ArgumentException on an id that is already present, so a repeated
        // id must be screened with IsProcessed first.
        _processedMessages.Add(messageId, true);
    }
}
