/*
 * Adds the session id as a tag under the name currently set in PropertyNames.
 */
using Microsoft.Extensions.Logging;

namespace Networking.Server.Telemetry.TagProviders;

internal static class SessionIdTagProvider
{
    public static void RecordTags(ITagCollector collector, string sessionId)
    {
        collector.Add(PropertyNames.SessionIdPropertyName, sessionId);
    }
}
