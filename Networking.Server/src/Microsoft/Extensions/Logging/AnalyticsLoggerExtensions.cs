/*
 * Source-generated Information-level logging methods for session lifecycle events; the
 * LoggerMessage attribute has the generator supply each method body. Each session id parameter
 * goes through SessionIdTagProvider.RecordTags and each duration through
 * SessionDurationTagProvider.RecordTags, so those providers decide which tags the values produce.
 */
using System.Runtime.CompilerServices;
using Networking.Server.Telemetry.TagProviders;

namespace Microsoft.Extensions.Logging;

internal static partial class AnalyticsLoggerExtensions
{
   [LoggerMessage(
      Level = LogLevel.Information,
      Message = "Session added: {SessionId}"
   )]
   public static partial void SessionAdded(
      this ILogger logger,
      [TagProvider(typeof(SessionIdTagProvider), nameof(SessionIdTagProvider.RecordTags))]
      string sessionId
   );

   /// <summary>
   /// The duration is absent from the message text; it reaches the log only through its tag
   /// provider.
   /// </summary>
   [LoggerMessage(
      Level = LogLevel.Information,
      Message = "Session removed: {SessionId}"
   )]
   public static partial void SessionRemoved(
      this ILogger logger,
      [TagProvider(typeof(SessionIdTagProvider), nameof(SessionIdTagProvider.RecordTags))]
      string sessionId,
      [TagProvider(typeof(SessionDurationTagProvider), nameof(SessionDurationTagProvider.RecordTags))]
      TimeSpan duration
   );

   [LoggerMessage(
      Level = LogLevel.Information,
      Message = "Client joined session: {SessionId}"
   )]
   public static partial void JoinSession(
      this ILogger logger,
      [TagProvider(typeof(SessionIdTagProvider), nameof(SessionIdTagProvider.RecordTags))]
      string sessionId
   );
   
   [LoggerMessage(
      Level = LogLevel.Information,
      Message = "Client left session: {SessionId}"
   )]
   public static partial void LeaveSession(
      this ILogger logger,
      [TagProvider(typeof(SessionIdTagProvider), nameof(SessionIdTagProvider.RecordTags))]
      string sessionId,
      [TagProvider(typeof(SessionDurationTagProvider), nameof(SessionDurationTagProvider.RecordTags))]
      TimeSpan duration
   );
}
