/*
 * Routes NetSparkle log messages into Microsoft.Extensions.Logging under the "Sparkle" category at
 * Information level. Arguments are first formatted into the message with string.Format, and the
 * result is logged as one structured value.
 */
using Microsoft.Extensions.Logging;
using NetSparkleUpdater.Interfaces;

namespace Lorronix.Applications.Updates;

internal sealed class LorronixSparkleLogger : NetSparkleUpdater.Interfaces.ILogger
{
    private readonly Microsoft.Extensions.Logging.ILogger _logger;

    public LorronixSparkleLogger(ILoggerFactory loggerFactory)
    {
        _logger = loggerFactory.CreateLogger("Sparkle");
    }

    public void PrintMessage(string message, params object[] arguments)
    {
        _logger.LogInformation("{Message}", arguments != null ? string.Format(message, arguments) : message);
    }
}
