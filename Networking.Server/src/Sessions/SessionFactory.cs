/*
 * Builds sessions for a given id, taking the id translation table, client registry and message
 * processor from the dependency injection container and passing its logger factory through;
 * GetRequiredService throws if any of these is not registered.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Networking.Messages.Senders;
using Networking.Serialization;

namespace Networking.Server.Sessions;

internal sealed class SessionFactory : ISessionFactory
{
    private readonly IServiceProvider _serviceProvider;
    private readonly ILoggerFactory _loggerFactory;

    public SessionFactory(IServiceProvider serviceProvider, ILoggerFactory loggerFactory)
    {
        _serviceProvider = serviceProvider;
        _loggerFactory = loggerFactory;
    }

    public ISession Create(string id)
    {
        return new Session(
            id,
            _serviceProvider.GetRequiredService<GuidToIntTranslation>(),
            _serviceProvider.GetRequiredService<SessionClients>(),
            _loggerFactory,
            _serviceProvider.GetRequiredService<IMessageProcessor>());
    }
}
