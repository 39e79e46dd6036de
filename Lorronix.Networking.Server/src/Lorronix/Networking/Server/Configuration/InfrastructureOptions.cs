namespace Lorronix.Networking.Server.Configuration
{
    /// <summary>
    /// Represents the options of the infrastructure.
    /// </summary>
    public class InfrastructureOptions
    {
        /// <summary>
        /// Gets or sets the <see cref="TransportType"/>.
        /// </summary>
        public TransportType? Transport { get; set; }

        /// <summary>
        /// Gets or sets the url path base.
        /// </summary>
        public string? UrlPathBase { get; set; }
    }
}
