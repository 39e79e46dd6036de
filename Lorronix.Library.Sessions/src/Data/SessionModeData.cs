/*
 * Pairs a session identifier string with a SessionMode value.
 */
namespace Lorronix.Library.Sessions.Data {
    public class SessionModeData {
        public string SessionIdentifier { get; set; }
        public SessionMode SessionMode { get; set; }
    }
}
