/*
 * Extends SessionData with a session's networking host, optional connection cap, optional
 * organization and user ids, mode and timestamp.
 */
using System;
namespace Lorronix.Library.Sessions.Data {
    public class IndexSessionData : SessionData {
        public string SessionId { get; set; }
        public string NetworkingHostUrl { get; set; }
        public int? MaxConnections { get; set; }
        /// <summary>
        /// Set to the UTC time at construction unless assigned afterwards.
        /// </summary>
        public DateTime Date { get; set; } = DateTime.UtcNow;
        public string? OrganizationId { get; set; }
        public string? UserId { get; set; }
        public SessionMode Mode { get; set; }
    }
}
