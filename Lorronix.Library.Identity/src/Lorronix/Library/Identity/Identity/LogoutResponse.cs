/*
 * Logout outcome: one constructor stores the response text on success, and the other passes the
 * error and its description to the base Response.
 */
namespace Lorronix.Library.Identity.Identity;

public class LogoutResponse : Response
{
    public string? Response { get; }
        
    public LogoutResponse(string? response)
        : base()
    {
        Response = response;
    }
        
    public LogoutResponse(string? error, string? errorDescription)
        : base(error, errorDescription)
    {
    }
}
