namespace Lorronix.Networking.Server.Configuration
{
    /// <summary>
    /// Defines all availables transports to communicate with the Lorronix server.
    /// </summary>
    public enum TransportType
    {
        /// <summary>
        /// The Native Sockets transports.
        /// </summary>
        Sockets,

        /// <summary>
        /// The SignalR transport.
        /// </summary>
        SignalR,

        /// <summary>
        /// The Grpc transport.
        /// </summary>
        Grpc
    }
}
