/*
 * Defines a code-first gRPC contract in which clients send single messages and subscribe to a
 * stream of incoming ones.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Networking.Protocols.Grpc.Shared;

[ServiceContract]
public interface INetworkChannel
{
    /// <summary>
    /// This is a server-streaming call, so each message reaches the caller as the server yields it.
    /// </summary>
    [OperationContract]
    IAsyncEnumerable<Message> Subscribe(
        ProtoBuf.Grpc.CallContext context = default
    );

    [OperationContract]
    ValueTask Send(
        Message message,
        ProtoBuf.Grpc.CallContext context = default
    );
}
