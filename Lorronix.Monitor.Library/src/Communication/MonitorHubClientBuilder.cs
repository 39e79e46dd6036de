/*
 * Configures the monitor's hub connection. Each time the connection needs an access token, it logs
 * in at the host stored in MonitorCommunicationContext with the configured client id and this
 * machine's name. Its Name is the string CommunicationService passes when initializing the
 * connector.
 */
using System;
using System.Threading;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorronix.Communication.Protocols.SignalR;
using Lorronix.Library.Core.Communication;
using Lorronix.Library.Core.Environments;

namespace Lorronix.Monitor.Library.Communication
{
    internal sealed class MonitorHubClientBuilder : IHubClientBuilder
    {
        private readonly IEnvironment _environment;
        private readonly IServiceProvider _serviceProvider;
        private readonly CommunicationConfiguration _communicationConfiguration;
        private readonly MonitorCommunicationContext _monitorCommunicationContext;

        public string Name
        {
            get
            {
                return "MonitorHubClient";
            }
        }

        public MonitorHubClientBuilder(IEnvironment environment, IOptions<CommunicationConfiguration> communicationConfigurationAccessor, IOptions<MonitorCommunicationContext> monitorCommunicationContextAccessor, IServiceProvider serviceProvider)
        {
            _environment = environment;
            _serviceProvider = serviceProvider;

            _communicationConfiguration = communicationConfigurationAccessor.Value;
            _monitorCommunicationContext = monitorCommunicationContextAccessor.Value;
        }

        public void ConfigureConnection(HttpConnectionOptions options)
        {
            // Runs when the connection asks for a token, not now, so Host must be set by then;
            // Start sets it before initializing the connector. The account client is resolved on
            // each call, and the login ignores cancellation.
            options.AccessTokenProvider = async () =>
            {
                var accountClient = _serviceProvider.GetRequiredService<IAccountClient>();
                accountClient.SetUri(_monitorCommunicationContext.Host);

                var loginViewModel = new LoginViewModel
                {
                    ClientId = _communicationConfiguration.ClientId,
                    MachineName = _environment.MachineName
                };

                return await accountClient.LoginAsync(loginViewModel, CancellationToken.None);
            };

            // The client id is sent both as a header and in the login body; set by key, since the
            // connection defaults already add this header.
            options.Headers["X-Lorronix-Client-Id"] = _communicationConfiguration.ClientId;
        }
    }
}
