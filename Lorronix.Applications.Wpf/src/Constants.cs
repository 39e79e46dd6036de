/*
 * Holds a shared string constant naming the logout view.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf;

[ExcludeFromCodeCoverage]
public static class Constants
{
    public const string LogoutViewName = "LogoutViewName";
}
