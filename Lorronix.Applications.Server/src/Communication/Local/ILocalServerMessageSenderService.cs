/*
 * Contract for sending a serializable message, either with no connection id or together with one.
 */
using Lorronix.Communication.Messages;
using Lorronix.Library.Services.Communication;

namespace Lorronix.Applications.Server.Communication.Local;

public interface ILocalServerMessageSenderService
{
    Task Send<T>(T data, CancellationToken cancellationToken) where T : Message;

    Task Send<T>(string connectionId, T data, CancellationToken cancellationToken) where T : Message;
}
