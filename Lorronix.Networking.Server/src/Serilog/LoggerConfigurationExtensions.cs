/*
 * Removes the first GraylogSink from a LoggerConfiguration by reading its private _logEventSinks
 * list through reflection.
 */
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Serilog.Sinks.Graylog;
using Serilog.Core;

namespace Serilog;

public static class LoggerConfigurationExtensions
{
    public static bool RemoveGraylogSink(this LoggerConfiguration loggerConfiguration)
    {
        var logEventSinks = (List<ILogEventSink>)loggerConfiguration.GetType().GetField("_logEventSinks",
            BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loggerConfiguration);

        // First throws InvalidOperationException when no GraylogSink is present. Only the first
        // match is removed.
        var graylogSink = logEventSinks.OfType<GraylogSink>().First();

        return logEventSinks.Remove(graylogSink);
    }
}
