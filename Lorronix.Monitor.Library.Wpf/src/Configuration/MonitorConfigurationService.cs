/*
 * Gives the global configuration view a flat set of string key/value pairs taken from the
 * communication configuration and options, the environment, the monitor command-line options and
 * the monitor options. The constructor fills one dictionary once by reading each source's
 * properties in turn. GetData then hands that same dictionary to the base class, so later reads
 * see what the constructor collected.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

using Prism.Services.Dialogs;

using System;
using System.Collections.Generic;

using Lorronix.Applications.Configuration;
using Lorronix.Applications.Wpf.Configuration;
using Lorronix.Library.Core.Communication;
using Lorronix.Library.Core.Environments;
using Lorronix.Library.Core.Utilities;
using Lorronix.Monitor.Library.CommandLine;
using Lorronix.Monitor.Library.Configuration;

namespace Lorronix.Monitor.Library.Wpf.Configuration
{
    internal sealed class MonitorConfigurationService : Lorronix.Applications.Wpf.Configuration.ConfigurationService
    {
        #region Fields

        /// <summary>
        /// Ordinal ordering compares characters by code, so keys enumerate byte-wise: "Zeta" comes
        /// before "alpha" because 'Z' (90) is less than 'a' (97).
        /// </summary>
        private readonly IDictionary<string, string> _data = new SortedDictionary<string, string>(StringComparer.Ordinal);

        #endregion
        #region Constructors
        public MonitorConfigurationService(IOptions<ConfigurationOptions> configurationOptionsAccessor,
                                           IOptions<MonitorCommandLineOptions> monitorCommandLineOptionsAccessor,
                                           IOptions<MonitorOptions> monitorOptionsAccessor,
                                           IOptions<CommunicationConfiguration> communicationConfigurationAccessor,
                                           IOptions<CommunicationOptions> communicationOptionsAccessor,
                                           IDialogService dialogService,
                                           IStringLocalizer stringLocalizer,
                                           IEnvironment environment)
            : base(dialogService, configurationOptionsAccessor, stringLocalizer)
        {
            Title = stringLocalizer.GetString("Configuration_GlobalConfiguration");
            // All five sources write into the same dictionary in this order; how clashing keys are
            // resolved is left to ReadProperties.
            ObjectTools.ReadProperties(communicationConfigurationAccessor.Value, _data);
            ObjectTools.ReadProperties(communicationOptionsAccessor.Value, _data);
            ObjectTools.ReadProperties(environment, _data);
            ObjectTools.ReadProperties(monitorCommandLineOptionsAccessor.Value, _data);
            ObjectTools.ReadProperties(monitorOptionsAccessor.Value, _data);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the field itself, not a copy.
        /// </summary>
        protected override IDictionary<string, string> GetData() => _data;

        #endregion
    }
}
