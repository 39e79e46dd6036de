/*
 * Tracks connected clients in a thread-safe map from a host and client id pair to a connection id,
 * and announces each change. Adding succeeds only when no entry for that pair exists, and removing
 * succeeds only when the stored connection id matches the one given. For ids that
 * ClientIdNames.IsClient accepts, a ClientConnected or ClientDisconnected message carrying the
 * connection id goes out through a scoped sender service before OnConnectionChanged is raised.
 */
using System.Collections.Concurrent;
using System.Net;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Applications.Server.Communication.Events;
using Lorronix.Applications.Server.Communication.Local;
using Lorronix.Communication.Constants;
using Lorronix.Communication.Data;
using StringComparison = System.StringComparison;

namespace Lorronix.Applications.Server.Communication;

public class ClientConnectionHandler : IClientConnectionHandler
{
    private readonly IEnvironmentProvider _environmentProvider;
    private readonly ILogger<ClientConnectionHandler> _logger;
    private readonly IServerServiceProviderAccessor _serverServiceProviderAccessor;
    /// <summary>
    /// Keyed by Client, whose equality compares host and id case-insensitively and ignores the
    /// address, so a lookup key built without an address finds the registered entry.
    /// </summary>
    private readonly ConcurrentDictionary<Client, string> _connectionMap = new();

    /// <summary>
    /// Initialised with an empty delegate so it can be invoked without a null check even when
    /// nobody has subscribed.
    /// </summary>
    public event EventHandler<ConnectionChangedEventArgs> OnConnectionChanged = delegate { };

    public ClientConnectionHandler(IEnvironmentProvider environmentProvider, ILogger<ClientConnectionHandler> logger, IServerServiceProviderAccessor serverServiceProviderAccessor)
    {
        _environmentProvider = environmentProvider;
        _logger = logger;
        _serverServiceProviderAccessor = serverServiceProviderAccessor;
    }

    public async Task<bool> TryToAddClient(string host, string clientId, string connectionId, IPAddress address, CancellationToken cancellationToken)
    {
        // Fails for a second registration of the same host and id, whatever its connection id; for
        // example a second connection from "PC1"/"abc" is refused while the first is still stored.
        if (!_connectionMap.TryAdd(new Client(host, clientId, address), connectionId))
        {
            _logger.LogDebug("Client already exists: [Host = {Host}] [ClientId = {ClientId}]", host, clientId);
            return false;
        }

        _logger.LogDebug("Adding client: [Host = {Host}] [ClientId = {ClientId}]", host, clientId);
        _logger.LogDebug("Current connected clients: {Data}", _environmentProvider.NewLine + string.Join(_environmentProvider.NewLine, _connectionMap.Select(c => $"[Host = {c.Key.Host}] [ClientId = {c.Key.Id}]")));

        if (ClientIdNames.IsClient(clientId))
        {
            // The sender service is resolved from a fresh scope of the server's service provider,
            // and the scope is disposed once the message has been sent.
            await using (var scope = _serverServiceProviderAccessor.ServiceProvider.CreateAsyncScope())
            {
                var serverClientMessageSenderService = scope.ServiceProvider.GetRequiredService<ILocalServerClientMessageSenderService>();
                await serverClientMessageSenderService.Send(connectionId, new Lorronix.Communication.Messages.Message<ClientConnectionData>
                {
                    Type = "ClientConnected",
                    Data = new ClientConnectionData
                    {
                        ConnectionId = connectionId
                    }
                }, cancellationToken);
            }
        }

        // Raised only after the map is updated and any message is sent, so an exception from Send
        // leaves the client registered without this event.
        OnConnectionChanged(this, new ConnectionChangedEventArgs(host, clientId, true));

        return true;
    }

    public async Task<bool> TryToRemoveClient(string host, string clientId, string connectionId, CancellationToken cancellationToken)
    {
        if (_connectionMap.TryGetValue(new Client(host, clientId), out var currentConnectionId))
        {
            // Connection ids compare ordinally and case-sensitively: with "c1" stored, a remove
            // carrying "c2" or "C1" returns false and leaves the entry in place.
            if (!connectionId.Equals(currentConnectionId, StringComparison.Ordinal))
            {
                _logger.LogDebug("Client does exists but connection id doesn't match: [Host = {Host}] [ClientId = {ClientId}]", host, clientId);
                return false;
            }
        }
        else
        {
            _logger.LogDebug("Client doesn't exists: [Host = {Host}] [ClientId = {ClientId}]", host, clientId);
            return false;
        }

        _connectionMap.TryRemove(new Client(host, clientId), out _);

        _logger.LogDebug("Removing client: [Host = {Host}] [ClientId = {ClientId}]", host, clientId);

        if (ClientIdNames.IsClient(clientId))
        {
            await using (var scope = _serverServiceProviderAccessor.ServiceProvider.CreateAsyncScope())
            {
                var serverClientMessageSenderService = scope.ServiceProvider.GetRequiredService<ILocalServerClientMessageSenderService>();
                await serverClientMessageSenderService.Send(connectionId, new Lorronix.Communication.Messages.Message<ClientConnectionData>
                {
                    Type = "ClientDisconnected",
                    Data = new ClientConnectionData
                    {
                        ConnectionId = connectionId
                    }
                }, cancellationToken);
            }
        }

        OnConnectionChanged(this, new ConnectionChangedEventArgs(host, clientId, false));

        return true;
    }

    public bool Contains(string host, string clientId)
    {
        return _connectionMap.ContainsKey(new Client(host, clientId));
    }

    public string GetConnectionId(string host, string clientId)
    {
        // Scans entries with the same case-insensitive match as the key equality; First throws
        // InvalidOperationException when nothing matches, whereas Contains answers without
        // throwing.
        return _connectionMap.First(e => e.Key.Host.Equals(host, StringComparison.OrdinalIgnoreCase) && e.Key.Id.Equals(clientId, StringComparison.OrdinalIgnoreCase)).Value;
    }

    public IPAddress ResolveConnectionAddress(string host, string clientId)
    {
        // Returns the address held by the key instance stored at registration, not the
        // IPAddress.None of the two-argument constructor used for lookups.
        return _connectionMap.Keys.First(e => e.Host.Equals(host, StringComparison.OrdinalIgnoreCase) && e.Id.Equals(clientId, StringComparison.OrdinalIgnoreCase)).Address;
    }

    public int GetConnectedClients()
    {
        return _connectionMap.Values.Count;
    }

    public sealed class Client : IEquatable<Client>
    {
        public string Host { get; }

        public string Id { get; }

        public IPAddress Address { get; }

        /// <summary>
        /// Lookup key: the address defaults to IPAddress.None, which equality and hashing ignore.
        /// </summary>
        public Client(string host, string id) : this(host, id, IPAddress.None)
        {
        }

        public Client(string host, string id, IPAddress address)
        {
            Host = host;
            Id = id;
            Address = address;
        }

        public override int GetHashCode()
        {
            // Lowercases both parts so keys differing only in case hash alike, matching the
            // OrdinalIgnoreCase comparison in Equals; for example ("PC1","abc") and ("pc1","ABC")
            // are the same key.
            return HashCode.Combine(Host.ToLowerInvariant(), Id.ToLowerInvariant());
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as Client);
        }

        public bool Equals(Client? other)
        {
            return other is not null && Host.Equals(other.Host, StringComparison.OrdinalIgnoreCase) && Id.Equals(other.Id, StringComparison.OrdinalIgnoreCase);
        }
    }
}
