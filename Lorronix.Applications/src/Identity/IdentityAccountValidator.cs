/*
 * Decides whether the user has to validate their account again by reading the stored refresh token
 * and asking the identity service whether it still holds.
 */
using Lorronix.Applications.Content;
using Lorronix.Library.Identity;

namespace Lorronix.Applications.Identity;

public class IdentityAccountValidator : IIdentityAccountValidator
{
    private readonly IIdentityService _identityService;
    private readonly IIdentityTokenStorage _identityStoredTokenProvider;

    public IdentityAccountValidator(IIdentityService identityService, IIdentityTokenStorage identityStoredTokenProvider)
    {
        _identityService = identityService;
        _identityStoredTokenProvider = identityStoredTokenProvider;
    }

    public virtual async Task<bool> HasToValidate(CancellationToken cancellationToken)
    {
        string? refreshToken;

        try
        {
            refreshToken = await _identityStoredTokenProvider.Read(cancellationToken);
        }
        catch
        {
            // Any exception while reading storage is swallowed and treated like a missing token,
            // so an unreadable store requires validation instead of failing.
            refreshToken = null;
        }

        // A null or empty token returns true without calling the service; otherwise true means the
        // service rejected the token.
        return string.IsNullOrEmpty(refreshToken) || !await _identityService.ValidateToken(refreshToken, cancellationToken);
    }
}
