/*
 * Login form input; only the session id is required, while organization and user are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Sessions.Server.Model;

public class LoginViewModel
{
    public string? OrganizationId { get; set; }

    public string? UserId { get; set; }

    [Required]
    public string SessionId { get; set; }
}
