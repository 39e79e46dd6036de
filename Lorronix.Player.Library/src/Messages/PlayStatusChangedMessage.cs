using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Library.Messages;

/// <summary>
/// The play status changed arguments.​
/// </summary>
[ExcludeFromCodeCoverage]
public class PlayStatusChangedMessage
{
}
