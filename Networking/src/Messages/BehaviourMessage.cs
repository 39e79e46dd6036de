namespace Networking.Messages;

/// <summary>
/// Messages addressed to one behaviour; the behaviour id lives in Metadata under key 10.
/// </summary>
public abstract class BehaviourMessage : Message
{
    /// <summary>
    /// Returned when no behaviour id is set.
    /// </summary>
    public const int InvalidBehaviourId = -1;

    protected BehaviourMessage()
    {
    }

    protected BehaviourMessage(int behaviourId)
    {
        this.SetBehaviourId(behaviourId);
    }
}

public static class BehaviourMessageExtensions
{
    public static int GetBehaviourId(this BehaviourMessage message)
    {
        // The key is shared by the getter and setter; the value is expected to be an int.
        return message.Metadata.TryGetValue(new MessageParam<int> { Value = BehaviourMessageConstants.BehaviourIdKey }, out MessageParam? id) ? (int)id.UntypedValue : BehaviourMessage.InvalidBehaviourId;
    }

    public static void SetBehaviourId(this BehaviourMessage message, int id)
    {
        message.Metadata[new MessageParam<int> { Value = BehaviourMessageConstants.BehaviourIdKey }] = new MessageParam<int> { Value = id };
    }
}
