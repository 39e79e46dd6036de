/*
 * Shared session keys and join-status names; SessionId and Token match the property keys the hub
 * client reads.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Sessions.Data;

[ExcludeFromCodeCoverage]
public static class SessionConstants
{
    public const String SessionId = "SessionId";
    public const String Token = "Token";

    public static class Status
    {
        public const String Joining = "Joining";
        public const String Joined = "Joined";
    }
}
