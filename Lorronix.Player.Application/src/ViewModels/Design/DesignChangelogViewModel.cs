/*
 * Gives a changelog view model null dependencies, a placeholder application name and version
 * 1.0.0.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Application.ViewModels.Design;

[ExcludeFromCodeCoverage]
public class DesignChangelogViewModel : ChangelogViewModel
{
    public DesignChangelogViewModel() : base(null, null, null)
    {
        ApplicationName = "Application name";
        Version = new Version("1.0.0");
    }
}
