using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Networking.Server
{
    /// <summary>
    /// Represents all constants of this binary.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class Constants
    {
        /// <summary>
        /// Gets the networking client name.
        /// </summary>
        public const string NetworkingClientName = "NetworkingClient";
    }
}
