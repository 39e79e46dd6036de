/*
 * Builds the argument string for the launched Unity client by adding the monitor's own values to
 * the caller's parameters before the base UnityArgumentsBuilder formats them. All options are read
 * once in the constructor. Build copies the parameters into a new ordinal dictionary, adds five
 * fixed entries, fills in a networking host when the caller gave none, and hands the result to
 * base.Build.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Text;
using Lorronix.Applications.Unity;
using Lorronix.Communication.Context;
using Lorronix.Library.Core.Environments;
using Lorronix.Monitor.Library.Configuration;

namespace Lorronix.Monitor.Library.CommandLine
{
    public class MonitorUnityArgumentsBuilder : UnityArgumentsBuilder
    {
        private readonly IEnvironment _environment;
        private readonly IHostEnvironment _hostEnvironment;
        private readonly MonitorCommandLineOptions _commandLineOptions;
        private readonly CommunicationContext _communicationContext;
        private readonly CommunicationOptions _communicationOptions;

        public MonitorUnityArgumentsBuilder(
            IEnvironment environment,
            IHostEnvironment hostEnvironment,
            IOptions<MonitorCommandLineOptions> commandLineOptionsAccessor,
            IOptions<CommunicationContext> communicationContextAccessor,
            IOptions<CommunicationOptions> communicationOptionsAccessor)
        {
            _environment = environment;
            _hostEnvironment = hostEnvironment;
            _commandLineOptions = commandLineOptionsAccessor.Value;
            _communicationContext = communicationContextAccessor.Value;
            _communicationOptions = communicationOptionsAccessor.Value;
        }

        #region UnityArgumentsBuilder

        public override string Build(IDictionary<string, object> parameters)
        {
            // The copy leaves the caller's dictionary untouched and makes key lookups
            // case-sensitive. Because the initializer calls Add, a parameters dictionary that
            // already holds any of these five keys makes this line throw ArgumentException.
            var dictionaryParameters = new Dictionary<string, object>(parameters, StringComparer.Ordinal)
            {
                { "ConfigurationPath", _commandLineOptions.ClientConfigurationPath },
                { "EnvironmentName", _hostEnvironment.EnvironmentName },
                { "CommunicationHost", _communicationContext.ServerHostName },
                { "MachineName", _environment.MachineName },
                { "UserConfigurationPath", _commandLineOptions.ClientUserConfigurationPath },
            };

            if (string.IsNullOrEmpty(dictionaryParameters.TryGetValue("NetworkingHost", out object? networkingHost) && networkingHost != null ? dictionaryParameters["NetworkingHost"].ToString() : null))
            {
                var networkingHostBuilder = new StringBuilder();
                networkingHostBuilder.Append(_communicationOptions.NetworkingServerProtocol).Append(Uri.SchemeDelimiter).Append(_communicationOptions.ServerHost).Append(':').Append(_communicationOptions.NetworkingServerPort.Value);
                dictionaryParameters["NetworkingHost"] = networkingHostBuilder.ToString();
            }

            return base.Build(dictionaryParameters);
        }

        #endregion
    }
}
