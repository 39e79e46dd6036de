/*
 * Interface for reporting session creation, removal, client joins and client leaves, with a
 * duration on removal and leave.
 */
using Networking.Server.Telemetry.TagProviders;

namespace Networking.Server.Analytics;

public interface IAnalyticsService
{
   void SessionAdded([SessionId] string sessionId);
   void SessionRemoved([SessionId] string sessionId, TimeSpan duration);
   void JoinSession([SessionId] string sessionId);
   void LeaveSession([SessionId] string sessionId, TimeSpan duration);
}
