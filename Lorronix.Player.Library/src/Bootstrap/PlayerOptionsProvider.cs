/*
 * Binds the "Configuration" section to PlayerOptions. An empty or missing section yields null,
 * which the ! does not prevent.
 */
using Microsoft.Extensions.Configuration;
using Lorronix.Player.Library.Configuration;

namespace Lorronix.Player.Library.Bootstrap;

public static class PlayerOptionsProvider
{
    public static PlayerOptions GetPlayerOptions(IConfiguration configuration)
    {
        return configuration.GetSection("Configuration").Get<PlayerOptions>()!;
    }
}
