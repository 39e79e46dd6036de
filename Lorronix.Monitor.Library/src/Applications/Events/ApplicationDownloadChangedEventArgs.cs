/*
 * Carries the application identifier and a download progress value; both are set once at
 * construction.
 */
namespace Lorronix.Monitor.Library.Applications.Events;

public class ApplicationDownloadChangedEventArgs : EventArgs
{
    public string Identifier { get; }
    public float Progress { get; }

    public ApplicationDownloadChangedEventArgs(string identifier, float progress)
    {
        Identifier = identifier;
        Progress = progress;
    }
}
