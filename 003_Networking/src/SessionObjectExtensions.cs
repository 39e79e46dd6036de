using Networking.Messages;

namespace Networking;

public static class SessionObjectExtensions
{
    /// <summary>
    /// Property key 1 holds the persistence flag; the setter below writes the same key.
    /// </summary>
    public static bool GetIsPersistent(this SessionObject sessionObject)
    {
        return sessionObject.Properties.GetValue<bool>(1);
    }

    public static void SetIsPersistent(this SessionObject sessionObject, bool isPersistent)
    {
        sessionObject.Properties[new MessageParam<int> { Value = 1 }] = new MessageParam<bool> { Value = isPersistent };
    }
}
