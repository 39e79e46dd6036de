/*
 * Carries one download progress value, as a float, to download progress handlers; it is fixed at
 * construction.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Application.Events;

[ExcludeFromCodeCoverage]
public class ApplicationDownloadProgressChangedEventArgs : EventArgs
{
    public float Progress { get; }

    public ApplicationDownloadProgressChangedEventArgs(float progress)
    {
        Progress = progress;
    }
}
