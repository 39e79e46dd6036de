using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf.ViewModels;

/// <summary>Parameters that can be passed in the communications between modules.</summary>
[ExcludeFromCodeCoverage]
public static class Parameters
{
    /// <summary>Identifier of the session that is going to be joined.</summary>
    public const string JoinSessionIdentifier = "JoinSessionIdentifier";
}
