/*
 * Carries one read-only flag, set at construction, for logged-in state.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf.Identity;

[ExcludeFromCodeCoverage]
public class IdentityLoggedStateChangedMessage(bool isLoggedIn)
{
    public bool IsLoggedIn { get; } = isLoggedIn;
}
