/*
 * Reads claims from a JWT held in memory. UpdateToken parses and replaces the token, and
 * HasAttribute and GetAttribute search its claims by exact, case-sensitive type. Until a non-empty
 * token is set, every lookup reports the attribute as missing.
 */
using System.IdentityModel.Tokens.Jwt;

namespace Lorronix.Library.Identity;

internal sealed class IdentityAttributeProvider : IIdentityAttributeProvider, IIdentityAttributeServiceProvider
{
    private JwtSecurityToken? _jwtSecurityToken;
    private readonly global::Lorronix.Library.Core.Utilities.ICultureInfoProvider _cultureInfoProvider;

    public IServiceProvider ServiceProvider { get; }

    public IdentityAttributeProvider(IServiceProvider serviceProvider,
        global::Lorronix.Library.Core.Utilities.ICultureInfoProvider cultureInfoProvider)
    {
        ServiceProvider = serviceProvider;

        _cultureInfoProvider = cultureInfoProvider;
    }

    public void UpdateToken(string token)
    {
        // A null or empty string clears the token, so later lookups find nothing.
        _jwtSecurityToken = !string.IsNullOrEmpty(token) ? new JwtSecurityToken(token) : null;
    }

    public bool HasAttribute(string name)
    {
        return _jwtSecurityToken?.Claims.Any(c => c.Type.Equals(name, StringComparison.Ordinal)) == true;
    }

    /// <summary>
    /// Conversion uses the current UI culture, so reading a claim "3,5" as a double depends on that
    /// culture's decimal separator.
    /// </summary>
    public T? GetAttribute<T>(string name) where T : IConvertible
    {
        // When several claims share the type, only the first one is used.
        var value = _jwtSecurityToken?.Claims.FirstOrDefault(c => c.Type.Equals(name, StringComparison.Ordinal))?.Value;
        // A missing claim gives a null value, which skips conversion and falls through to default.
        if (value is not null && Convert.ChangeType(value, typeof(T), _cultureInfoProvider.CurrentUICulture) is T typedValue)
        {
            return typedValue;
        }

        return default;
    }
}
