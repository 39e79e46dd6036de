namespace Lorronix.Communication.Messages;

/// <summary>Handles the received messages of the types it accepts.</summary>
public interface IMessageHandler
{
    bool CanHandle(string command);

    void Handle(MessageDefinition messageDefinition);
}
