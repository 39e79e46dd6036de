/*
 * Declares the monitor's own command-line switches on top of the shared CommandLineOptions and
 * turns the raw program arguments into an instance of them. Every switch is optional, so each of
 * the four string properties stays null when its switch is absent.
 */
using CommandLine;
using Lorronix.Applications.CommandLine;

namespace Lorronix.Monitor.Library.CommandLine
{
    public class MonitorCommandLineOptions : CommandLineOptions
    {
        [Option("serverHost", Required = false, HelpText = "Set server host.")]
        public string ServerHost { get; set; }

        [Option("serverMachineName", Required = false, HelpText = "Set server machine name.")]
        public string ServerMachineName { get; set; }

        [Option("clientConfigurationPath", Required = false, HelpText = "Sets an alternative path to the client configuration file. This way you can overwrite one or more values.")]
        public string ClientConfigurationPath { get; set; }

        [Option("clientUserConfigurationPath", Required = false, HelpText = "Sets an alternative path to the user client configuration file. This way you can overwrite one or more values.")]
        public string ClientUserConfigurationPath { get; set; }

        /// <summary>
        /// Reads the options from the program's arguments; other arguments (configuration keys) are left
        /// to the configuration.
        /// </summary>
        public static MonitorCommandLineOptions Parse(string[] args)
        {
            // Unknown arguments are skipped rather than reported as errors, so configuration keys
            // mixed into args don't make parsing fail. The parser is disposed when Parse returns.
            using var parser = new Parser(settings => settings.IgnoreUnknownArguments = true);
            // When parsing yields no value, a fresh instance with all switches null is returned,
            // so callers never receive null.
            return parser.ParseArguments<MonitorCommandLineOptions>(args).Value ?? new MonitorCommandLineOptions();
        }
    }
}
