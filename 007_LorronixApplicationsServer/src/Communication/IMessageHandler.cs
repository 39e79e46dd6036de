using Lorronix.Communication.Messages;

namespace Lorronix.Applications.Server.Communication;

public interface IMessageHandler
{
    bool CanHandle(string type);

    void Handle(MessageDefinition messageDefinition);
}
