/*
 * Carries whether an update is needed to handlers of the update check; it is set once in the
 * constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Application.Events;

[ExcludeFromCodeCoverage]
public class ApplicationUpdatesCheckedEventArgs : EventArgs
{
    public bool HasToUpdate { get; }

    public ApplicationUpdatesCheckedEventArgs(bool hasToUpdate)
    {
        HasToUpdate = hasToUpdate;
    }
}
