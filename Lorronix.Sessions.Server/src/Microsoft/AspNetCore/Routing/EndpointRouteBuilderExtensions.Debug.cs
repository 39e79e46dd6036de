/*
 * Serves two debug endpoints, each requiring an authenticated user under the Basic scheme. The
 * listing endpoint loads all stored sessions grouped by organization and renders them as an HTML
 * table. The table shows per-client connection counts from the connection map, and each row has a
 * delete link. The delete endpoint removes the session's stored data, closes the live session and
 * redirects back to the listing. Both build their links with the forwarded path prefix so they
 * resolve behind a proxy that adds one.
 */
using System.Globalization;
using System.Net;
using System.Net.Mime;
using System.Reflection;
using System.Text;
using FluentResults;
using Keycloak.AuthServices.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.AmbientMetadata;
using Microsoft.Extensions.Options;
using Microsoft.Net.Http.Headers;
using Lorronix.Communication.Constants;
using Lorronix.Sessions.Persistence;
using Lorronix.Sessions.Server.Communication;
using Lorronix.Sessions.Server.DAL;
using ClientConstants = Lorronix.Communication.Constants.ClientIdNames;
using ConnectionMap = Lorronix.Sessions.Server.Communication.IConnectionMap;

namespace Microsoft.AspNetCore.Routing;

/// <summary>
/// This class holds endpoints for the debug tasks.
/// </summary>
public static partial class EndpointRouteBuilderExtensions
{
    /// <summary>
    /// Adds all debug endpoints to the given route builder for development issues.
    /// </summary>
    public static void MapLorronixDebugSessions(this IEndpointRouteBuilder endpointRouteBuilder)
    {
        MapLorronixDebugGetSessions(endpointRouteBuilder, "Basic");
        MapLorronixDebugDeleteSession(endpointRouteBuilder, "Basic");
    }

    private static void MapLorronixDebugGetSessions(
        this IEndpointRouteBuilder endpointRouteBuilder, params string[] authenticationSchemes)
    {
        endpointRouteBuilder.MapGet("/debug/sessions", async (HttpRequest request) =>
            {
                // The connection map and application metadata come from the provider captured when
                // the route was mapped, while the database context below comes from the request's
                // scope.
                var connectionMap = endpointRouteBuilder.ServiceProvider.GetRequiredService<ConnectionMap>();
                var applicationName = endpointRouteBuilder.ServiceProvider
                    .GetRequiredService<IOptions<ApplicationMetadata>>()
                    .Value.ApplicationName;

                await using var dbContext = request.HttpContext.RequestServices.GetRequiredService<SessionsDbContext>();

                // Groups are keyed by OrganizationId, and each group's key is later passed as the
                // organization when counting connections.
                var returnedSessionGroups = await dbContext.Sessions
                    .GroupBy(s => s.OrganizationId)
                    .ToListAsync(request.HttpContext.RequestAborted);

                var stringBuilder = new StringBuilder();

                // Values from outside the code, such as the application name, are HTML-encoded;
                // the fixed markup is appended as written.
                stringBuilder
                    .AppendLine(@"<!DOCTYPE html>")
                    .AppendLine(@"<html lang=""en"" data-bs-theme=""dark"">")
                    .AppendLine(@"<head>")
                    .AppendLine(@"<meta charset=""utf-8"">")
                    .AppendLine(@"<meta name=""viewport"" content=""width=device-width, initial-scale=1"">")
                    .Append(@"<title>").Append(HtmlEncode(applicationName)).AppendLine(@"</title>")
                    .Append(@"<link href=""https://cdn.jsdelivr.net/npm/bootstrap@5.3.6/dist/css/bootstrap.min.css"" ")
                    .Append(@"rel=""stylesheet"" ")
                    .Append(
                        @"integrity=""sha384-4Q6Gf2aSP4eDXB8Miphtr37CMZZQ5oXLH2yaXMJ2w8e2ZtHTl7GptT4jmndRuHDT"" ")
                    .AppendLine(@"crossorigin=""anonymous"">")
                    .Append(
                        @"<link href=""https://cdn.datatables.net/2.3.1/css/dataTables.bootstrap5.css"" rel=""stylesheet"">")
                    .AppendLine(@"</head>")
                    .AppendLine(@"<body><div class=""m-3"">");

                var basePath = GetBasePath(request);

                WriteTable(connectionMap, returnedSessionGroups, stringBuilder, basePath);

                stringBuilder.AppendLine("</div>")
                    .AppendLine("</body>")
                    .Append("</html>");

                // The content type is set before writing, because headers cannot change once the
                // body has started.
                request.HttpContext.Response.Headers.ContentType = MediaTypeNames.Text.Html;

                await request.HttpContext.Response.WriteAsync(stringBuilder.ToString(),
                    request.HttpContext.RequestAborted);
            })
            .WithName("Debug_Sessions")
            .WithDescription("Displays information about all sessions for debugging tasks.")
            .ExcludeFromDescription()
            .RequireAuthorization(builder =>
                builder.RequireAuthenticatedUser().AddAuthenticationSchemes(authenticationSchemes));
    }

    /// <summary>
    /// Writes the table header, one row per session, and the scripts that turn the table with id
    /// sessions into a sortable, searchable data table; that script comes after the table markup it
    /// targets.
    /// </summary>
    private static void WriteTable(ConnectionMap connectionMap, List<IGrouping<string, Lorronix.Sessions.Persistence.Model.Session>> sessionGroups,
        StringBuilder stringBuilder, string basePath)
    {
        stringBuilder
            .AppendLine(@"<table id=""sessions"" class=""table table-striped"">")
            .AppendLine(@"<thead>")
            .AppendLine(@"<tr>")
            .AppendLine(@"<th scope=""col"">#</th>")
            .AppendLine(@"<th scope=""col"">Session Id</th>")
            .AppendLine(@"<th scope=""col"">Date</th>")
            .AppendLine(@"<th scope=""col"">Last Activity</th>")
            .AppendLine(@"<th scope=""col"">User Id</th>")
            .AppendLine(@"<th scope=""col"">Organization Id</th>")
            .AppendLine(@"<th scope=""col"">Networking Host Url</th>")
            .AppendLine(@"<th scope=""col"">Networking Server Id</th>")
            .AppendLine(@"<th scope=""col"">Current Connections</th>")
            .AppendLine(@"<th scope=""col"">Max Connections (Warning)</th>")
            .AppendLine(@"<th scope=""col"">Region</th>")
            .AppendLine(@"<th scope=""col"">Version</th>")
            .AppendLine(@"<th scope=""col"">Operations</th>")
            .AppendLine(@"</tr>")
            .AppendLine(@"</thead>")
            .AppendLine(@"<tbody>");

        WriteSessions(connectionMap, sessionGroups, stringBuilder, basePath);

        stringBuilder
            .AppendLine(@"</tbody>")
            .AppendLine(@"</table>")
            .Append(@"<script src=""https://code.jquery.com/jquery-3.7.1.js""></script>")
            .Append(@"<script src=""https://cdn.jsdelivr.net/npm/bootstrap@5.3.6/dist/js/bootstrap.bundle.min.js"" ")
            .Append(
                @"integrity=""sha384-j1CDi7MgGQ12Z7Qab0qlWQ/Qqz24Gc6BM0thvEMVjHnfYGF0rmFCozFSxQBxwHKO"" ")
            .AppendLine(@"crossorigin=""anonymous""></script>")
            .Append(@"<script src=""https://cdn.datatables.net/2.3.1/js/dataTables.js""></script>")
            .Append(@"<script src=""https://cdn.datatables.net/2.3.1/js/dataTables.bootstrap5.js""></script>")
            .Append(@"<script type=""text/javascript"">new DataTable('#sessions');</script>");
    }

    private static void WriteSessions(ConnectionMap connectionMap, IEnumerable<IGrouping<string, Lorronix.Sessions.Persistence.Model.Session>> sessionGroups,
        StringBuilder stringBuilder, string basePath)
    {
        // rowId runs across all groups, so with groups of 2 and 3 sessions the rows are numbered 1
        // to 5.
        var rowId = 0;
        // Client names are the names of the public static fields of ClientIdNames, not their
        // values; reflection does not guarantee field order, so the order in the connections cell
        // follows whatever GetFields returns.
        var clientIdNames =  typeof(ClientConstants).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(p => p.Name).ToList();
        // One builder is reused for every row and cleared before each use, so counts from the
        // previous row do not carry over.
        var connectionStringBuilder = new StringBuilder();
        foreach (var sessionGroup in sessionGroups)
        {
            // Within an organization the newest session by Date comes first.
            foreach (var session in sessionGroup.OrderByDescending(s => s.Date))
            {
                connectionStringBuilder.Clear();
                ProcessConnections(clientIdNames, connectionMap, connectionStringBuilder, sessionGroup.Key,
                    session.SessionId);

                // The connections cell is inserted without encoding because ProcessConnections
                // emits its own line-break and bold markup; its text comes only from field names
                // and integer counts.
                stringBuilder
                    .AppendLine(@"<tr>")
                    .Append(@"<td scope=""row"">").Append(rowId + 1).AppendLine("</td>")
                    .Append(@"<td>").Append(HtmlEncode(session.SessionId)).AppendLine(@"</td>")
                    .Append(@"<td>").Append(session.Date.ToString("yyyy-MM-ddTHH:mm:ss",
                            CultureInfo.InvariantCulture))
                    .Append(@"<td>").Append(session.LastActivity.ToString("yyyy-MM-ddTHH:mm:ss",
                            CultureInfo.InvariantCulture))
                    .Append(@"<td>").Append(HtmlEncode(session.UserId)).AppendLine(@"</td>")
                    .Append(@"<td>").Append(HtmlEncode(session.OrganizationId)).AppendLine(@"</td>")
                    .Append(@"<td>").Append(HtmlEncode(session.NetworkingHostUrl)).AppendLine(@"</td>")
                    .Append(@"<td>").Append(HtmlEncode(session.NetworkingServerId)).AppendLine(@"</td>")
                    .Append(@"<td>").Append($"{connectionStringBuilder}").AppendLine("</td>")
                    .Append(@"<td>").Append(CultureInfo.InvariantCulture, $"{session.MaxConnections} ")
                    .AppendLine("</td>")
                    .Append(@"<td>").Append(HtmlEncode(session.Region)).AppendLine("</td>")
                    .Append(@"<td>").Append(HtmlEncode(session.Version)).AppendLine("</td>")
                    .AppendLine(@"</td>")
                    .Append(@"<td>")
                    .Append(@"<a class=""btn btn-primary"" ")
                    .Append($@"href=""{HtmlEncode(basePath)}/debug/sessions/delete?sessionId={HtmlEncode(Uri.EscapeDataString(session.SessionId))}"">Delete</a>")
                    .AppendLine(@"</td>")
                    .AppendLine(@"</tr>");

                rowId++;
            }
        }
    }

    /// <summary>
    /// For each client name, writes the organization-wide and this-session connection counts, with
    /// two line breaks between clients; with names A and B the cell reads A in bold, a break,
    /// Organization = 2, Session = 1, two breaks, then B's entry.
    /// </summary>
    private static void ProcessConnections(List<string> clientIdNames, ConnectionMap connectionMap,
        StringBuilder stringBuilder,
        string organizationId, string sessionId)
    {
        var clientNamePosition = 0;
        foreach (var clientIdName in clientIdNames)
        {
            var organizationConnections = connectionMap.GetOrganizationConnectionCount(organizationId, clientIdName);
            var sessionConnections = connectionMap.GetSessionConnectionCount(sessionId, clientIdName);

            // The position counter keeps the separator off the first entry.
            if (clientNamePosition > 0)
            {
                stringBuilder.Append(@"<br>").Append(@"<br>");
            }

            stringBuilder.Append($@"<b>{clientIdName}</b>")
                .Append("<br>")
                .Append(CultureInfo.InvariantCulture, $"Organization = {organizationConnections}")
                .Append(", ")
                .Append(CultureInfo.InvariantCulture, $"Session = {sessionConnections}");

            clientNamePosition++;
        }
    }

    private static void MapLorronixDebugDeleteSession(
        this IEndpointRouteBuilder endpointRouteBuilder, params string[] authenticationSchemes)
    {
        // Deletion is mapped as a GET, which the plain links in the listing table use.
        endpointRouteBuilder.MapGet("/debug/sessions/delete", async (HttpRequest request) =>
            {
                // Returns 403 when the Sec-Fetch-Site header is present and is neither same-origin
                // nor none; a request without the header is not rejected here.
                var fetchSite = request.Headers["Sec-Fetch-Site"].ToString();
                if (fetchSite.Length > 0 && fetchSite != "same-origin" && fetchSite != "none")
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                // A missing or empty sessionId gives 400 before any lookup.
                var sessionId = (string)request.Query["sessionId"];
                if (string.IsNullOrEmpty(sessionId))
                {
                    return Results.BadRequest();
                }

                var sessionDataManager = request.HttpContext.RequestServices
                    .GetRequiredService<ISessionDataManager>();
                // The session is looked up first, so an unknown id gives 404 without a delete
                // call.
                var result = await sessionDataManager.Get(sessionId);
                if (result.IsFailed)
                {
                    return Results.NotFound();
                }

                await sessionDataManager.Delete(sessionId);

                var sessionHandler = request.HttpContext.RequestServices.GetRequiredService<ISessionHandler>();
                // CancellationToken.None lets the close run to completion even if the browser
                // aborts the request after the stored data is already deleted.
                await sessionHandler.CloseSession(sessionId, CancellationToken.None);

                // Redirects back to the listing and keeps the forwarded prefix.
                return Results.Redirect($"{GetBasePath(request)}/debug/sessions");
            })
            .WithName("Debug_Sessions_Delete")
            .WithDescription("Deletes a session for debugging tasks.")
            .ExcludeFromDescription()
            .RequireAuthorization(builder =>
                builder.RequireAuthenticatedUser().AddAuthenticationSchemes(authenticationSchemes));
    }

    /// <summary>
    /// Turns null into an empty string and formats other values with ToString before encoding, so
    /// any object can be placed in the page.
    /// </summary>
    private static string HtmlEncode(object? value)
    {
        return WebUtility.HtmlEncode(value?.ToString() ?? string.Empty);
    }

    /// <summary>
    /// Returns the X-Forwarded-Prefix header as given, or an empty string when it is absent; if the
    /// header repeats, the conversion to string joins the values with commas.
    /// </summary>
    private static string GetBasePath(HttpRequest httpRequest)
    {
        string basePath = string.Empty;
        if (httpRequest.Headers.TryGetValue("X-Forwarded-Prefix", out var headerPathValue))
        {
            basePath = headerPathValue;
        }

        return basePath;
    }
}
