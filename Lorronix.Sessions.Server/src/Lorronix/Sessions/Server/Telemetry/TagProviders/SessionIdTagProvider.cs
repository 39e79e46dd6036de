/*
 * Records the session id on a log tag collector, under the same tag name the log enricher reads.
 */
using Microsoft.Extensions.Logging;

namespace Lorronix.Sessions.Server.Telemetry.TagProviders;

static file class SessionIdTagNames
{
   internal const string SessionId = "Lorronix.Session.Id";
}

internal static class SessionIdTagProvider
{
   public static void RecordTags(
      ITagCollector collector,
      string sessionId
   )
      => collector.Add(SessionIdTagNames.SessionId, sessionId);
}
