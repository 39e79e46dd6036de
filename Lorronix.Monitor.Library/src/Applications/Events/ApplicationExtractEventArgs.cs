/*
 * Carries only the application identifier for extraction start and completion events.
 */
namespace Lorronix.Monitor.Library.Applications.Events;

public class ApplicationExtractEventArgs : EventArgs
{
    public string Identifier { get; }

    public ApplicationExtractEventArgs(string identifier)
    {
        Identifier = identifier;
    }
}
