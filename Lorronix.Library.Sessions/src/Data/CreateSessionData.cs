/*
 * Extends SessionData with a session identifier string and a SessionMode.
 */
namespace Lorronix.Library.Sessions.Data {
    public class CreateSessionData : SessionData {
        public string SessionId { get; set; }
        public SessionMode Mode { get; set; }
    }
}
