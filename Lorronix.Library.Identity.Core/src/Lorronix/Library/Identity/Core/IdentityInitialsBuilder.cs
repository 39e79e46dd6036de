using System.Text;

namespace Lorronix.Library.Identity.Core;

/// <summary>
/// Provides functionality to generate user initials based on name, last name, or username.
/// </summary>
public static class IdentityInitialsBuilder
{
    /// <summary>
    /// Generates user initials from the provided name, last name, or username.
    /// </summary>
    /// <param name="name">The user's first name.</param>
    /// <param name="lastName">The user's last name.</param>
    /// <param name="userName">The user's username.</param>
    /// <returns>
    /// A string containing the uppercase initials derived from the available user data,
    /// or <see langword="null" /> if neither a name nor a username are provided.
    /// </returns>
    public static string GetInitials(string name, string lastName, string userName)
    {
        // Returns null instead of an empty string when nothing is usable, so callers can test for
        // absence.
        var initials = new StringBuilder();

        // The username is used only when both name parts are empty. A first name alone still wins,
        // e.g. ("ana", null, "jdoe") gives "A".
        if (!string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(lastName))
        {
            if (!string.IsNullOrEmpty(name))
            {
                // Invariant upper-casing keeps the result independent of the current culture, e.g.
                // ("ana", "ruiz", _) gives "AR".
                initials.Append(name[0].ToString().ToUpperInvariant());
            }

            if (!string.IsNullOrEmpty(lastName))
            {
                initials.Append(lastName[0].ToString().ToUpperInvariant());
            }
        }
        else if (!string.IsNullOrEmpty(userName))
        {
            initials.Append(userName[0].ToString().ToUpperInvariant());
        }

        return initials.Length > 0 ? initials.ToString() : null;
    }
}
