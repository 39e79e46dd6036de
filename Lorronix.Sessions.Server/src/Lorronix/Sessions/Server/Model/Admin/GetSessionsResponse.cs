/*
 * Admin reply that pairs the sessions found with the requested ids that matched nothing.
 */
namespace Lorronix.Sessions.Server.Model.Admin;

public class GetSessionsResponse
{
    public required SessionModel[] Sessions { get; init; }

    public required string[] NotFoundSessionIds { get; init; }
}
