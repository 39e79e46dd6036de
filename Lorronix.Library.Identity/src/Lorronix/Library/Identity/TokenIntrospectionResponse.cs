/*
 * Reduces an introspection answer to whether the token is still active.
 */
namespace Lorronix.Library.Identity;

public class TokenIntrospectionResponse
{
    public bool IsActive { get; }

    public TokenIntrospectionResponse(bool isActive)
    {
        IsActive = isActive;
    }
}
