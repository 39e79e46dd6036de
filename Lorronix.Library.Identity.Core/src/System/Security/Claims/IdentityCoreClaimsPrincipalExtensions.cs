using System;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Text;
using Lorronix.Library.Identity.Core;

namespace System.Security.Claims;

/// <summary>
/// Provides extension methods for accessing specific identity-related claims.
/// </summary>
public static class IdentityCoreClaimsPrincipalExtensions
{
    private const string LocaleClaimName = "locale";
    
    /// <summary>
    /// Attempts to get the user's locale from the claims.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The user's locale</returns>
    public static string GetLocale(this ClaimsPrincipal principal)
    {
        return principal.GetClaim(LocaleClaimName);
    }

    /// <summary>
    /// Attempts to get the user's name from the claims.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The user's name</returns>
    public static string GetUserName(this ClaimsPrincipal principal)
    {
        return principal.GetClaim(IdentityClaimNames.PreferredUsername);
    }

    /// <summary>
    /// Attempts to get the unique user ID from the claims identity.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The user ID</returns>
    public static string GetUserId(this ClaimsPrincipal principal)
    {
        return principal.GetClaim(ClaimTypes.NameIdentifier);
    }

    /// <summary>
    /// Attempts to get the user's first name from the claims identity.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The user's first name</returns>
    public static string GetName(this ClaimsPrincipal principal)
    {
        return principal.GetClaim(ClaimTypes.GivenName);
    }

    /// <summary>
    /// Attempts to get the unique user last name from the claims identity.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The user last name</returns>
    public static string GetLastName(this ClaimsPrincipal principal)
    {
        return principal.GetClaim(ClaimTypes.Surname);
    }

    /// <summary>
    /// Attempts to get the user's initials from the claims.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>The user's initials</returns>
    public static string GetInitials(this ClaimsPrincipal principal)
    {
        return IdentityInitialsBuilder.GetInitials(
            principal.GetName(),
            principal.GetLastName(),
            principal.GetUserName());
    }

    /// <summary>
    /// Retrieves the full display name of the user by concatenating the first name and last name.
    /// Falls back to the username if the first or last name is unavailable.
    /// </summary>
    /// <param name="principal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <returns>A string representing the full name or username of the user.</returns>
    public static string GetDisplayName(this ClaimsPrincipal principal)
    {
        var name = principal.GetName();
        var lastName = principal.GetLastName();

        // The username is used only when both name parts are empty. A first name or a last name
        // alone is returned as is.
        if (!string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(lastName))
        {
            var fullName = new StringBuilder();

            if (!string.IsNullOrEmpty(name))
            {
                fullName.Append(name);
            }

            if (!string.IsNullOrEmpty(lastName))
            {
                // The space is added only between two parts, so ("Ana", "Ruiz") gives "Ana Ruiz"
                // while (null, "Ruiz") gives "Ruiz" with no leading space.
                if (fullName.Length > 0)
                {
                    fullName.Append(' ');
                }

                fullName.Append(lastName);
            }

            return fullName.ToString();
        }

        return principal.GetUserName();
    }

    /// <summary>
    /// Returns the value of the first claim with the specified name.
    /// </summary>
    /// <param name="claimsPrincipal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <param name="name">The name of the claim to get the value for.</param>
    /// <returns>The value of the first claim with the specified name, if the claim exists; otherwise null.</returns>
    public static string GetClaim(this ClaimsPrincipal claimsPrincipal, string name)
    {
        // Matching is ordinal and case-sensitive. Claims are read across all identities of the
        // principal, so the first match in that order wins and later duplicates are ignored.
        // Returns null when there is no match.
        return claimsPrincipal.Claims.FirstOrDefault(claim => claim.Type.Equals(name, StringComparison.Ordinal))?.Value;
    }

    /// <summary>
    /// Returns the value of the first claim with the specified name.
    /// </summary>
    /// <typeparam name="T">The value type of the value for the claim.</typeparam>
    /// <param name="claimsPrincipal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <param name="name">The name of the claim to get the value for.</param>
    /// <returns>The value of the first claim with the specified name, if the claim exists; otherwise default.</returns>
    public static T GetClaim<T>(this ClaimsPrincipal claimsPrincipal, string name)
    {
        try
        {
            // Convert.ChangeType cannot target Nullable<T>, so a T such as int? is converted to
            // int first and then boxed back.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // A missing claim, an unparsable value such as "abc" for int?, or an unsupported type
            // throws inside ChangeType. The catch turns all of these into default, so an int?
            // gives null while a plain int gives 0. Parsing uses the invariant culture, e.g. "42"
            // gives 42 whatever the user's locale.
            if (Convert.ChangeType(claimsPrincipal.GetClaim(name), type, CultureInfo.InvariantCulture) is T result)
                return result;
        }
        catch
        {
            // ignored
        }

        return default;
    }

    /// <summary>
    /// Returns a string array containing all the values of the claims with the specified name.
    /// </summary>
    /// <param name="claimsPrincipal">The <see cref="ClaimsPrincipal"/> on which the method is invoked.</param>
    /// <param name="name">The name of the claims to get the value from.</param>
    /// <returns>A string array containing all the values of claims with the specified name.</returns>
    public static string[] GetClaims(this ClaimsPrincipal claimsPrincipal, string name)
    {
        // Never returns null. When no claim matches, the array is empty, and multi-valued claims
        // come back in claim order.
        return claimsPrincipal.Claims
            .Where(claim => claim.Type.Equals(name, StringComparison.Ordinal))
            .Select(claim => claim.Value)
            .ToArray();
    }
}
