/*
 * Reads entries from a forward message's metadata. GetAttributes returns the entry indexed by 1 as
 * a type sequence, or null when there is no metadata. GetBehaviourId parses the entry indexed by
 * "10" as an invariant-culture integer, and int.Parse throws when that value is null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Networking.Server.Messages
{
    public static class ServerForwardMessageExtensions
    {
        public static IEnumerable<Type>? GetAttributes(this ServerForwardMessage serverForwardMessage) => (IEnumerable<Type>?) serverForwardMessage.Metadata?[1];
        public static int GetBehaviourId(this ServerForwardMessage serverForwardMessage)
        {
            return int.Parse( serverForwardMessage.Metadata?[10.ToString(CultureInfo.InvariantCulture)].ToString()!, CultureInfo.InvariantCulture);
        }
    }
}
