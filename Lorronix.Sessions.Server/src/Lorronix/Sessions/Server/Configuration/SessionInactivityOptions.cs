/*
 * Settings for the inactive-session check: an enable flag, an age threshold and a cron schedule
 * string, all marked required.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Sessions.Server.Configuration;

public class SessionInactivityOptions
{
    [Required]
    public bool InactiveSessionCheckEnabled { get; set; }

    [Required]
    public TimeSpan? InactiveSessionCheckSessionsOlder { get; set; }

    [Required]
    public string InactiveSessionCheckCron { get; set; }
}
