using Lorronix.Applications.Application;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Library.Configuration;

/// <summary>
/// Session player configuration.
/// </summary>
[ExcludeFromCodeCoverage]
public class PlayerOptions : BaseApplicationOptions
{
    /// <summary>
    /// If should show all player settings.
    /// </summary>
    public bool ShowAdvancedSettings { get; set; }
}
