/*
 * Required options for the session service: its base Uri and a hub endpoint defaulting to "hub".
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace Lorronix.Library.Sessions.Configuration {
    public class SessionServiceOptions {
        [Required]
        public Uri Url { get; set; }
        [Required]
        public string HubEndpoint { get; set; } = "hub";
    }
}
