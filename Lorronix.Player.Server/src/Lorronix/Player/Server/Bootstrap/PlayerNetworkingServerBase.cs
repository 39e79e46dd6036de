using Lorronix.Applications.Server;

using Lorronix.Library.Core.Environments;

using System.Collections.Generic;
using System.Text.Json.Serialization;

using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Mvc;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Lorronix.Player.Server.Bootstrap;

/// <summary>
/// Provides base implementation of a networking player server.
/// </summary>
public abstract class PlayerNetworkingServerBase :
    ApplicationServer
{
    /// <summary>
    /// Defines name of communication configuration section.
    /// </summary>
    private const string CommunicationSectionName = "Communication";

    /// <summary>
    /// Defines implemented name of networking configuration section.
    /// </summary>
    private const string NetworkingSectionName = "Networking";

    /// <summary>
    /// Initializes a new instance of <see cref="PlayerNetworkingServerBase"/>.
    /// </summary>
    /// <param name="configuration">Specifies the configuration.</param>
    /// <param name="environment">Specifies the environment.</param>
    /// <param name="environmentProvider">Specifies the environment provider.</param>
    /// <param name="hostEnvironment">Specifies the host environment.</param>
    /// <param name="loggerProviders">Specifies the logging providers.</param>
    /// <param name="serverServiceProviderAccessor">Specifies the server service provider accessor.</param>
    /// <exception cref="ArgumentException">The <paramref name="configuration"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="environment"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="hostEnvironment"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="loggerProviders"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException">The <paramref name="serverServiceProviderAccessor"/> is <see langword="null"/>.</exception>
    protected PlayerNetworkingServerBase(IConfiguration configuration, IEnvironment environment, System.IEnvironmentProvider environmentProvider, IHostEnvironment hostEnvironment,
        IEnumerable<ILoggerProvider> loggerProviders, IServerServiceProviderAccessor serverServiceProviderAccessor) :
        base(configuration, environment, environmentProvider, hostEnvironment, loggerProviders, serverServiceProviderAccessor)
    {
    }

    /// <inheritdoc />
    protected override void ConfigureAppConfiguration(IConfigurationBuilder configurationBuilder, IHostEnvironment hostEnvironment)
    {
        // Base sources are added first, so the insert below lands in front of them.
        base.ConfigureAppConfiguration(configurationBuilder, hostEnvironment);

        // Index 0 is the lowest-priority source because later sources override earlier ones.
        // "Authentication:UseIdentity" therefore defaults to "false", but any base source, such as
        // a settings file or environment variables, can still set it.
        configurationBuilder.Sources.Insert(0, new MemoryConfigurationSource
        {
            InitialData = new Dictionary<string, string?>(StringComparer.Ordinal)
            {
                [$"Authentication:UseIdentity"] = "false"
            }
        });
    }

    /// <inheritdoc />
    protected override void ConfigureMvc(IMvcBuilder mvcBuilder)
    {
        // Base settings are applied first. Converters the base registers stay earlier in the list,
        // and the first converter that can handle a type wins.
        base.ConfigureMvc(mvcBuilder);

        // Enums are written as their names instead of numbers. Names are accepted when reading,
        // and integers are still accepted by default.
        mvcBuilder.AddJsonOptions(options => options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter()));
    }
}
