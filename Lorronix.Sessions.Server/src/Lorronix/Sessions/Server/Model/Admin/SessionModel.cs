/*
 * Admin view of a session: the database key and public id are required, and the application
 * details are optional.
 */
namespace Lorronix.Sessions.Server.Model.Admin;

public class SessionModel
{
    public required int Id { get; set; }

    public required string SessionId { get; set; }

    public string? ApplicationIdentifier { get; set; }

    public string? ApplicationName { get; set; }

    public string? ApplicationVersion { get; set; }
}
