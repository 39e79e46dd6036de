/*
 * Logs the configured networking servers at startup and again whenever the monitored
 * NetworkingHostConfiguration changes. StartAsync registers the change listener and then prints
 * the current value. StopAsync disposes that registration, so no change callbacks log after
 * shutdown. PrintServers builds a single multi-line message: each version definition with its
 * transport and version, then its server definitions indented by two spaces, then each of their
 * URLs indented by four.
 */
using System.Text;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lorronix.Sessions.Server.Configuration;

namespace Lorronix.Sessions.Server.Networking;

internal sealed class NetworkingServerUrlProviderHostedService : IHostedService
{
   private readonly ILogger<NetworkingServerUrlProviderHostedService> _logger;
   private readonly IOptionsMonitor<NetworkingHostConfiguration> _networkingHostConfigurationAccessor;
   /// <summary>
   /// Registration returned by OnChange; it is null until StartAsync runs, hence the
   /// null-conditional dispose in StopAsync.
   /// </summary>
   private IDisposable _listener;

   public NetworkingServerUrlProviderHostedService(
      ILogger<NetworkingServerUrlProviderHostedService> logger,
      IOptionsMonitor<NetworkingHostConfiguration> networkingHostConfigurationAccessor
   )
   {
      _logger = logger;
      _networkingHostConfigurationAccessor = networkingHostConfigurationAccessor;
   }

   public Task StartAsync(
      CancellationToken cancellationToken
   )
   {
      _listener = _networkingHostConfigurationAccessor
         .OnChange((configuration, _) =>
                   {
                      _logger.LogInformation("{Configuration} changed detected", nameof(NetworkingHostConfiguration));
                      PrintServers(configuration);
                   });

      PrintServers(_networkingHostConfigurationAccessor.CurrentValue);
      return Task.CompletedTask;
   }

   public Task StopAsync(
      CancellationToken cancellationToken
   )
   {
      _listener?.Dispose();
      return Task.CompletedTask;
   }

   private void PrintServers(
      NetworkingHostConfiguration networkingHostConfiguration
   )
   {
      var builder = new StringBuilder();
      // The leading newline starts the listing on a fresh line of the log message.
      builder.AppendLine();

      foreach (var versionDefinition in networkingHostConfiguration.Versions)
      {
         builder.Append("NetworkingServerVersionDefinition: [Transport = ")
                .Append(versionDefinition.Transport)
                .Append("] [Version = ").Append(versionDefinition.Version).Append(']')
                .AppendLine();

         foreach (var serverDefinition in versionDefinition.Servers)
         {
            builder.Append("  NetworkingServerDefinition: [Transport = ")
                   .Append(serverDefinition.Transport)
                   .Append(']')
                   .AppendLine();

            foreach (var url in serverDefinition.Urls)
            {
               builder.Append("    ").Append(url).Append(']').AppendLine();
            }
         }
      }

      // The listing is logged as one structured Servers value, so a configuration with no versions
      // still logs a single message holding only the blank line.
      _logger.LogInformation("{Servers}", builder.ToString());
   }
}
