using Networking.Messages;

namespace Networking;

public static class SessionObjectExtensions
{
    /// <summary>
    /// Property key IsPersistent holds the persistence flag; the setter below writes the same key.
    /// </summary>
    public static bool GetIsPersistent(this SessionObject sessionObject)
    {
        return sessionObject.Properties.GetValue<bool>(SessionObjectConstants.IsPersistent);
    }

    public static void SetIsPersistent(this SessionObject sessionObject, bool isPersistent)
    {
        sessionObject.Properties[new MessageParam<int> { Value = SessionObjectConstants.IsPersistent }] = new MessageParam<bool> { Value = isPersistent };
    }
}
