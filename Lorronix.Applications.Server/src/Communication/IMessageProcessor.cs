/*
 * Contract for dispatching a message definition to whatever handles it.
 */
using Lorronix.Communication.Messages;

namespace Lorronix.Applications.Server.Communication;

public interface IMessageProcessor
{
    void Handle(MessageDefinition messageDefinition);
}
