/*
 * Shared holder for the status that ServerLauncherService writes on every change.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Server;

[ExcludeFromCodeCoverage]
internal sealed class ServerStatusService : IServerStatus
{
    public ServerStatus Status { get; set; }
}
