/*
 * Carries only the application identifier for download start and completion events.
 */
namespace Lorronix.Monitor.Library.Applications.Events;

public class ApplicationDownloadEventArgs : EventArgs
{
    public string Identifier { get; }

    public ApplicationDownloadEventArgs(string identifier)
    {
        Identifier = identifier;
    }
}
