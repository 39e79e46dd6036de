/*
 * Binds the "Configuration" section onto MonitorOptions; the ! only silences the nullable warning
 * and does not check for a missing section.
 */
using Microsoft.Extensions.Configuration;
using Lorronix.Monitor.Library.Configuration;

namespace Lorronix.Monitor.Library.Bootstrap;

public static class MonitorOptionsProvider
{
    public static MonitorOptions GetMonitorOptions(IConfiguration configuration)
    {
        return configuration.GetSection("Configuration").Get<MonitorOptions>()!;
    }
}
