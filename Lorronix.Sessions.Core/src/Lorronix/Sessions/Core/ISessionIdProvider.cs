namespace Lorronix.Sessions.Core;

/// <summary>
/// Implementations return letters followed by two digits, with no separators.
/// </summary>
public interface ISessionIdProvider
{
    /// <summary>
    /// Generates a random human-readable ID
    /// </summary>
    string Get();
}
