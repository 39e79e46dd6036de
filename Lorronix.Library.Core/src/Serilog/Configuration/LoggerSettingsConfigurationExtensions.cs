using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Serilog.Events;

// ReSharper disable once CheckNamespace
namespace Serilog.Configuration;

/// <summary>
///     Variety of extension methods for <see cref="LoggerSettingsConfiguration" />.
/// </summary>
public static class LoggerSettingsConfigurationExtensions
{
    /// <summary>
    ///   Tries to parse logging settings from JSON as understood by Microsoft.Extensions.Logging and applies them to the
    ///   given <see cref="LoggerSettingsConfiguration"/> instance.
    /// </summary>
    /// <param name="serilogConfiguration">Serilogs <see cref="LoggerSettingsConfiguration"/> instance.</param>
    /// <param name="configuration">Host <see cref="IConfiguration"/> instance perhaps containing an entry 'Logging'.</param>
    /// <remarks>
    ///   The hierarchical JSON structure under section 'Logging' will be flattened and forwarded to
    ///   <see cref="LoggerSettingsConfiguration"/>. Log levels will be mapped. Granularity at an e.g. category level
    ///   will be kept.
    /// </remarks>
    public static LoggerConfiguration LoggingConfiguration(this LoggerSettingsConfiguration serilogConfiguration, IConfiguration configuration)
    {
        var loggingSection = configuration.GetSection("Logging");
        return serilogConfiguration.LoggingConfigurationSection(loggingSection);
    }

    /// <summary>
    ///   Tries to parse logging settings from JSON as understood by Microsoft.Extensions.Logging and applies them to the
    ///   given <see cref="LoggerSettingsConfiguration"/> instance.
    /// </summary>
    /// <param name="loggerSettingsConfiguration">Serilogs <see cref="LoggerSettingsConfiguration"/> instance.</param>
    /// <param name="configurationSection">Host <see cref="IConfigurationSection"/> instance perhaps containing an entry 'LogLevel'.</param>
    /// <remarks>
    ///   The hierarchical JSON structure under section 'LogLevel' will be flattened and forwarded to
    ///   <see cref="LoggerSettingsConfiguration"/>. Log levels will be mapped. Granularity at an e.g. category level
    ///   will be kept.
    /// </remarks>
    public static LoggerConfiguration LoggingConfigurationSection(this LoggerSettingsConfiguration loggerSettingsConfiguration, IConfigurationSection configurationSection)
    {
        // A missing "LogLevel" section has no children, so an empty dictionary is passed and no
        // levels are set.
        var logLevelSection = configurationSection.GetSection("LogLevel");

        var keyValuePairs = new Dictionary<string, string>(StringComparer.Ordinal);

        // Parse JSON section 'LogLevel' ...
        // eg. :
        //    "Default"                                 | "Debug",
        //    "Microsoft.Hosting.Lifetime"              | "Information",

        var logLevelChildren = logLevelSection.GetChildren();
        foreach (var logLevelChild in logLevelChildren)
        {
            // ... and convert its entries ...
            // eg. :
            //    "Default"                                 | "Debug",
            //    "Microsoft.Hosting.Lifetime"              | Information

            if (!Enum.TryParse<LogLevel>(logLevelChild.Value, out var logLevel))
            {
                continue;
            }

            var serilogLogLevel = MicrosoftLogLevelToSerilogLogLevel(logLevel);
            // Ordinal comparison means "default" in another casing is treated as a category
            // override, not the minimum level.
            if (logLevelChild.Key.Equals("Default", StringComparison.Ordinal))
            {
                keyValuePairs["minimum-level"] = serilogLogLevel;
            }
            else
            {
                // Category keys are kept verbatim, so "Microsoft.Hosting.Lifetime": "Information"
                // becomes "minimum-level:override:Microsoft.Hosting.Lifetime" = "Information".
                keyValuePairs["minimum-level:override:" + logLevelChild.Key] = serilogLogLevel;
            }
        }

        return loggerSettingsConfiguration.KeyValuePairs(keyValuePairs);
    }

    private static string MicrosoftLogLevelToSerilogLogLevel(LogLevel logLevel)
    {
        // Names differ at both ends: Trace becomes Verbose and Critical becomes Fatal.
        // LogLevel.None has no Serilog counterpart and maps to a level above Fatal, which disables logging.
        var serilogEventLevel = logLevel switch
        {
            LogLevel.Trace       => LogEventLevel.Verbose,
            LogLevel.Debug       => LogEventLevel.Debug,
            LogLevel.Information => LogEventLevel.Information,
            LogLevel.Warning     => LogEventLevel.Warning,
            LogLevel.Error       => LogEventLevel.Error,
            LogLevel.Critical    => LogEventLevel.Fatal,
            LogLevel.None        => LogEventLevel.Fatal + 1,
            _                    => throw new NotSupportedException()
        };

        // The enum name is returned because the key/value settings expect level names as strings.
        return serilogEventLevel.ToString();
    }
}
