/*
 * Adds a session duration tag to the collector, recorded as the TimeSpan's tick count in 100 ns
 * units.
 */
using Microsoft.Extensions.Logging;

namespace Networking.Server.Telemetry.TagProviders;

internal static class SessionDurationTagProvider
{
    public static void RecordTags(ITagCollector collector, TimeSpan duration)
    {
        collector.Add(PropertyNames.SessionDurationPropertyName, duration.Ticks);
    }
}
