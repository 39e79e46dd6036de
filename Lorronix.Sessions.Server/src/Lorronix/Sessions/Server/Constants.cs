using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Sessions.Server
{
    /// <summary>
    /// Holds plain string constants only, so coverage is not measured here.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class Constants
    {
        /// <summary>
        /// Name of the HTTP Client associated to sessions.
        /// </summary>
        public const string SessionsClientName = "SessionsClient";

        /// <summary>
        /// Name of the claim containing the session identifier.
        /// </summary>
        public const string SessionIdClaimName = "SessionId";

        /// <summary>
        /// Name of the WebSockets messages endpoint.
        /// </summary>
        public const string WebSocketsEndpoint = "query";
    }
}
