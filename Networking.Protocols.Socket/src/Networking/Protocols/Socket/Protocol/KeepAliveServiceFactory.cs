/*
 * Holds the shared serializer, logger factory and keep-alive options so each TcpConnection gets
 * its own KeepAliveService bound to it. TcpConnection calls Create with itself from its
 * constructor, and every service built here shares the same options instance.
 */
using Microsoft.Extensions.Logging;
using Networking.Serialization;

namespace Networking.Protocols.Socket.Protocol;

public class KeepAliveServiceFactory
{
    private readonly IMessageSerializationProvider _messageSerializationProvider;
    private readonly ILoggerFactory _loggerFactory;
    private readonly KeepAliveOptions _keepAliveOptions;

    public KeepAliveServiceFactory(
        IMessageSerializationProvider messageSerializationProvider,
        ILoggerFactory loggerFactory,
        KeepAliveOptions keepAliveOptions
    )
    {
        _messageSerializationProvider = messageSerializationProvider;
        _loggerFactory = loggerFactory;
        _keepAliveOptions = keepAliveOptions;
    }

    public KeepAliveService Create(TcpConnection tcpConnection)
    {
        return new KeepAliveService(
            tcpConnection,
            _messageSerializationProvider,
            _loggerFactory.CreateLogger<KeepAliveService>(),
            _keepAliveOptions
        );
    }
}
