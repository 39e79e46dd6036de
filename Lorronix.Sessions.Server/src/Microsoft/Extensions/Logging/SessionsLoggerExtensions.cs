/*
 * An error-level ILogger extension reporting a disconnect that found no connection.
 */
namespace Microsoft.Extensions.Logging;

internal static partial class SessionsLoggerExtensions
{
    [LoggerMessage(LogLevel.Error, "Error disconnecting: no connection found.")]
    public static partial void ErrorDisconnectingFoundNoConnection(this ILogger logger);
}
