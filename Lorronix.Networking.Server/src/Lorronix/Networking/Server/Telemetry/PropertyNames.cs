namespace Lorronix.Networking.Server.Telemetry
{
    /// <summary>
    /// Represents all property names used for telemetry.
    /// </summary>
    public static class PropertyNames
    {
        /// <summary>
        /// Gets The name of the Lorronix session id.
        /// </summary>
        public const string LorronixSessionIdPropertyName = "Lorronix.Session.Id";

        /// <summary>
        /// Gets the telemetry property name for the networking entry durations.
        /// </summary>
        public const string LorronixSessionNetworkingDurationPropertyName = "Lorronix.Session.Networking.Duration";
    }
}
