/*
 * Carries the session id returned after a session is created.
 */
namespace Lorronix.Sessions.Server.Model;

public class SessionCreateResponseModel
{
    public string? SessionId { get; set; }
}
