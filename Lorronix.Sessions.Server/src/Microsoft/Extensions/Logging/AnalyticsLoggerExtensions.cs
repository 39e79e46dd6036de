/*
 * Declares logging methods for session analytics: a warning when an organization's concurrent
 * connections reach the maximum, and information entries when a client joins or leaves a session.
 * Each LoggerMessage attribute sets the entry's event id, level and message template, and the join
 * and leave entries add tags through tag providers.
 */
using System;

namespace Microsoft.Extensions.Logging;

internal static partial class AnalyticsLoggerExtensions
{
    /// <summary>
    /// Placeholders bind to parameters by name, so 10 connections against a limit of 10 log as
    /// Connections = 10 / 10.
    /// </summary>
    [LoggerMessage(1604452041, LogLevel.Warning, "Concurrent connection limit reached: [Connections = {OrganizationConcurrentConnections} / {MaxConcurrentConnections}]")]
    public static partial void ConcurrentConnectionLimitReached(this ILogger logger, int organizationConcurrentConnections, int maxConcurrentConnections);

    [LoggerMessage(731757947, LogLevel.Information, "Client joined session: {SessionId}")]
    public static partial void JoinSession(this ILogger logger, [TagProvider(typeof(Lorronix.Sessions.Server.Telemetry.TagProviders.SessionIdTagProvider), nameof(Lorronix.Sessions.Server.Telemetry.TagProviders.SessionIdTagProvider.RecordTags))] string sessionId);

    /// <summary>
    /// Two tag providers apply here, one for the session id and one for the duration, so the entry
    /// carries both.
    /// </summary>
    [LoggerMessage(804088148, LogLevel.Information, "Client left session: {SessionId}")]
    public static partial void LeaveSession(this ILogger logger, [TagProvider(typeof(Lorronix.Sessions.Server.Telemetry.TagProviders.SessionIdTagProvider), nameof(Lorronix.Sessions.Server.Telemetry.TagProviders.SessionIdTagProvider.RecordTags))] string sessionId, [TagProvider(typeof(Lorronix.Sessions.Server.Telemetry.TagProviders.SessionDurationTagProvider), nameof(Lorronix.Sessions.Server.Telemetry.TagProviders.SessionDurationTagProvider.RecordTags))] TimeSpan duration);
}
