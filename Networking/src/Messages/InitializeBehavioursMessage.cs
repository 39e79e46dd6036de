/*
 * Describes a request to register behaviours for each session object. The message holds one entry
 * per object, and each entry lists behaviour ids with their persistence type. Constructors start
 * every collection empty instead of null.
 */
using System.Collections.Generic;

namespace Networking.Messages;

public class BehaviourRegisterData
{
    public string BehaviourId { get; set; } = null!;
    public PersistenceType PersistType { get; set; }
}

public class InitializeBehavioursMessage : IMessage
{
    public string Id { get; set; } = null!;
    public IEnumerable<ObjectBehaviourRegisterData> RegisterData { get; set; } = null!;

    public InitializeBehavioursMessage() => RegisterData = new List<ObjectBehaviourRegisterData>();
}

public class ObjectBehaviourRegisterData
{
    public string SessionObjectId { get; set; } = null!;
    public IEnumerable<BehaviourRegisterData> BehavioursData { get; set; } = null!;

    public ObjectBehaviourRegisterData() => BehavioursData = new List<BehaviourRegisterData>();
}
