/*
 * Holds one integer setting, the session removal timeout.
 */
namespace Networking.Server.Configuration
{
    public class SessionsConfiguration
    {
        public int SessionRemovalTimeout { get; set; }
    }
}
