using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorronix.Communication.Context;
using Lorronix.Library.Core.Communication;
using Lorronix.Library.Core.Environments;

namespace Lorronix.Monitor.Library.Communication;

/// <summary>
/// Logs in to the server and keeps the token in <see cref="CommunicationContext.Token"/>, from which the
/// REST clients take their bearer token.
/// </summary>
internal sealed class AuthenticationCommunicationHandler(IEnvironment environment, IOptions<CommunicationConfiguration> communicationConfigurationAccessor,
    IOptions<CommunicationContext> communicationContextAccessor, IServiceProvider serviceProvider) : IAuthenticationCommunicationHandler
{
    public async Task Auth(string host, CancellationToken cancellationToken)
    {
        var accountClient = serviceProvider.GetRequiredService<IAccountClient>();
        accountClient.SetUri(new Uri(host));
        communicationContextAccessor.Value.Token = await accountClient.LoginAsync(new LoginViewModel
        {
            ClientId = communicationConfigurationAccessor.Value.ClientId,
            MachineName = environment.MachineName
        }, cancellationToken);
    }
}
