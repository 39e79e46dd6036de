/*
 * Records a session duration on a log tag collector as a tick count, under the same tag name the
 * log enricher reads.
 */
using Microsoft.Extensions.Logging;

namespace Lorronix.Sessions.Server.Telemetry.TagProviders;

static file class SessionDurationTagNames
{
   internal const string SessionDuration = "Lorronix.Session.Duration";
}

internal static class SessionDurationTagProvider
{
   public static void RecordTags(
      ITagCollector collector,
      TimeSpan duration
   )
      => collector.Add(SessionDurationTagNames.SessionDuration, duration.Ticks);
}
