/*
 * Options holding a required delegate that produces an access token string from the service
 * provider.
 */
using System;
using Microsoft.Extensions.Options;
using System.ComponentModel.DataAnnotations;
namespace Lorronix.Library.Sessions.Configuration {
    public class SessionCommunicationOptions {
        [Required]
        public Func<IServiceProvider, string> AccessTokenProvider { get; set; }
    }
}
