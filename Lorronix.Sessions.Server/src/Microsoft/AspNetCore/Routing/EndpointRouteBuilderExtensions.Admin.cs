/*
 * Maps a GET endpoint that returns stored sessions for a list of ids, limited to callers holding a
 * session-administration realm role. The handler loads the sessions and maps each one to a
 * response model. It then fills in each model's application fields from a second lookup keyed by
 * session id, and reports the ids that were not found in a separate list.
 */
using JetBrains.Annotations;
using Keycloak.AuthServices.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Lorronix.Sessions.Server.Mappers.Admin;
using Lorronix.Sessions.Server.Model.Admin;
using Lorronix.Sessions.Server.Sessions.Services.Admin;

namespace Microsoft.AspNetCore.Routing;

/// <summary>
/// This class holds endpoints for the Admin API.
/// </summary>
[PublicAPI]
public static partial class EndpointRouteBuilderExtensions
{
    /// <summary>
    /// Adds the admin endpoints for sessions.
    /// </summary>
    public static void MapLorronixAdminSessions(this IEndpointRouteBuilder endpointRouteBuilder)
    {
        MapAdminGetSessions(endpointRouteBuilder);
    }

    private static void MapAdminGetSessions(this IEndpointRouteBuilder endpointRouteBuilder)
    {
        // sessionIds binds from the query string, as in ?sessionIds=a&sessionIds=b.
        endpointRouteBuilder.MapGet("/admin/sessions",
                async (
                    string[] sessionIds, [FromServices] IApplicationService applicationService,
                    [FromServices] SessionModelMapper sessionModelMapper,
                    [FromServices] ISessionService sessionService, CancellationToken cancellationToken) =>
                    await AdminGetSessions(sessionIds, applicationService, sessionModelMapper, sessionService,
                        cancellationToken)
            )
            .WithName("AdminSessions_GetAll")
            .WithDescription("Get the sessions.")
            .Produces<GetSessionsResponse>()
            .RequireAuthorization(builder => { builder.RequireRealmRoles("lorronix-admin-sessions-manager"); });
    }

    private static async Task<IResult> AdminGetSessions(
        string[] sessionIds, IApplicationService applicationService,
        SessionModelMapper sessionModelMapper,
        ISessionService sessionService, CancellationToken cancellationToken)
    {
        // The service splits the requested ids into sessions it found and ids it did not find;
        // only the found sessions are mapped and enriched.
        var (sessions, notFoundSessionIds) = await sessionService.GetAll(sessionIds, cancellationToken);
        
        var sessionModels = sessions.Select(sessionModelMapper.SessionToSessionModel).ToArray();
        
        var applications = await applicationService.GetAll(
            sessionModels.Select(s => s.Id).ToArray(),
            cancellationToken);

        foreach (var sessionModel in sessionModels)
        {
            // First throws InvalidOperationException when no application has this session id, so
            // the request succeeds only if every found session has a matching application record.
            var application = applications.First(a => a.SessionId == sessionModel.Id);

            sessionModel.ApplicationIdentifier = application.Identifier;
            sessionModel.ApplicationName = application.Name;
            sessionModel.ApplicationVersion = application.Version;
        }
        
        return Results.Ok(new GetSessionsResponse()
        {
            Sessions = sessionModels,
            NotFoundSessionIds = notFoundSessionIds.ToArray()
        });
    }
}
