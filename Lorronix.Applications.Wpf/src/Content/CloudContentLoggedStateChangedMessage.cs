/*
 * Immutable message carrying a logged-in flag set once at construction.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf.Content;

[ExcludeFromCodeCoverage]
public class CloudContentLoggedStateChangedMessage(bool isLoggedIn)
{
    public bool IsLoggedIn { get; } = isLoggedIn;
}
