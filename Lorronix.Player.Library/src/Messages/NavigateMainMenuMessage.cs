using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Library.Messages;

/// <summary>
/// The navigate to a main menu view arguments.​
/// </summary>
[ExcludeFromCodeCoverage]
public class NavigateMainMenuMessage
{
    /// <summary>
    /// The name of the view to navigate.​
    /// </summary>
    public string ViewName { get; }

    /// <summary>
    /// Creates a new instance of <see cref="NavigateMainMenuMessage"/> class.
    /// </summary>
    /// <param name="viewName">The name of the view to navigate.</param>
    public NavigateMainMenuMessage(string viewName)
    {
        // The view name is stored as given and is not checked.
        ViewName = viewName;
    }
}
