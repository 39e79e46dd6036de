/*
 * User options carrying an optional refresh token, which may be null.
 */
namespace Lorronix.Applications.Identity
{
    public class IdentityUserOptions
    {
        public string? RefreshToken { get; set; }
    }
}
