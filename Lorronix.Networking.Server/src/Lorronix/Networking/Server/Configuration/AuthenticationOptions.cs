using System.ComponentModel.DataAnnotations;

namespace Lorronix.Networking.Server.Configuration
{
    /// <summary>
    /// Represents the options for authentication.
    /// </summary>
    public class AuthenticationOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether to use identity authentication or not.
        /// </summary>
        [Required]
        public bool? UseIdentity { get; set; }
    }
}
