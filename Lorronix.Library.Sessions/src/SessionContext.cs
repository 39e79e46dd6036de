/*
 * Holds the session id and token that the hub connection setup reads from options.
 */
namespace Lorronix.Library.Sessions
{
    internal sealed class SessionContext
    {
        public string? SessionId { get; set; }

        public string? Token { get; set; }
    }
}
