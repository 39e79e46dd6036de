/*
 * Exposes the claims of the last JWT given to UpdateToken as named attributes and converts claim
 * values to the requested type; before any token is set, lookups report absence.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using Lorronix.Library.Core.Utilities;

namespace Lorronix.Library.Identity.Keycloak;

internal sealed class IdentityAttributeProvider : IIdentityAttributeProvider
{
    private readonly ICultureInfoProvider _cultureInfoProvider;

    private JwtSecurityToken? _jwtSecurityToken;

    public IdentityAttributeProvider(ICultureInfoProvider cultureInfoProvider)
    {
        this._cultureInfoProvider = cultureInfoProvider;
    }

    public void UpdateToken(string token)
    {
        this._jwtSecurityToken = new JwtSecurityToken(token);
    }

    public bool HasAttribute(string name)
    {
        // Claim types match ordinally, so case matters; with no token this returns false.
        return this._jwtSecurityToken?.Claims.Any(c => c.Type.Equals(name, StringComparison.Ordinal)) ?? false;
    }

    public T? GetAttribute<T>(string name)
        where T : IConvertible
    {
        // Takes the first claim of that type when several exist.
        string? value = this._jwtSecurityToken?.Claims.FirstOrDefault(c => c.Type.Equals(name, StringComparison.Ordinal))?.Value;

        // Convert.ChangeType uses the current UI culture, so "42" becomes int 42; a value that
        // cannot be converted throws from ChangeType, while a missing claim yields default(T).
        if (value is not null && Convert.ChangeType(value, typeof(T), this._cultureInfoProvider.CurrentUICulture) is T result)
        {
            return result;
        }

        return default(T);
    }
}
