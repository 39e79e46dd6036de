/*
 * Holds a user name string that is empty by default rather than null.
 */
namespace Lorronix.Player.Library.Authentication;

public class AuthData
{
    public string User { get; set; } = string.Empty;
}
