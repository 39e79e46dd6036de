/*
 * Settings shape that holds the stored session modes; Sessions may start out null.
 */
using System.Collections.Generic;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Library.Sessions.Services;

public class SessionModeUserSettings
{
    public IEnumerable<SessionModeData> Sessions { get; set; }
}
