/*
 * Tags the current HTTP activity with session details for session create and delete requests, then
 * passes the request on. For a create, ProcessCreateSession reads the buffered request body before
 * the endpoint runs. The middleware then captures the endpoint's response in a memory stream to
 * read the new session id before copying the bytes to the real response. For a delete,
 * ProcessDeleteSession loads the stored session by the id in the path before the endpoint runs,
 * while its details still exist. Other requests go straight to the next middleware.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Options;
using Lorronix.Sessions.Server.DAL;
using Lorronix.Sessions.Server.Extensions;
using Lorronix.Sessions.Server.Model;
using JsonOptions = Microsoft.AspNetCore.Http.Json.JsonOptions;

namespace Microsoft.AspNetCore.Builder;

/// <summary>
/// This class holds extensions for the <see cref="IApplicationBuilder"/>.
/// </summary>
public static partial class ApplicationBuilderExtensions
{
    /// <summary>
    /// Captures everything after the sessions prefix, case-insensitively, with a 1000 ms match
    /// timeout; for a path ending in /api/sessions/abc the SessionId group is abc, and any further
    /// slashes are kept in the group.
    /// </summary>
    [GeneratedRegex("/api/sessions/(?<SessionId>.*)", RegexOptions.IgnoreCase, 1000)]
    private static partial Regex SessionIdRegex { get; }

    /// <summary>
    /// Adds a middleware that tags session create and delete requests for telemetry.
    /// </summary>
    public static void UseLorronixSessionsTelemetry(this IApplicationBuilder applicationBuilder)
    {
        // ReSharper disable once UseArgumentsNameof
        applicationBuilder.Properties["analysis.NextMiddlewareName"] = "LorronixSessionsTelemetry";
        
        // Tagging runs before next, so the request body and the stored session are read before the
        // endpoint consumes or deletes them.
        applicationBuilder.Use(async (httpContext, next) =>
        {
            if (httpContext.IsSessionCreateRequest())
            {
                await ProcessCreateSession(httpContext);
            }
            else if (httpContext.IsSessionDeleteRequest())
            {
                await ProcessDeleteSession(httpContext);
            }

            var originalBodyStream = httpContext.Response.Body;

            if (httpContext.IsSessionCreateRequest())
            {
                try
                {
                    await using var stream = new MemoryStream();

                    httpContext.Response.Body = stream;

                    await next(httpContext);

                    // Rewinds to the start so the deserializer reads what the endpoint wrote.
                    stream.Position = 0; //Resets stream.

                    // Only a success response is parsed; other bodies are forwarded without a
                    // session id tag.
                    if (httpContext.Response.IsSuccessStatusCode())
                    {
                        var jsonOptions = httpContext.RequestServices
                            .GetRequiredService<IOptions<JsonOptions>>()
                            .Value;

                        var sessionCreateResponse =
                            await JsonSerializer.DeserializeAsync<SessionCreateResponseModel>(
                                stream,
                                jsonOptions.SerializerOptions,
                                httpContext.RequestAborted);

                        var httpActivityFeature = httpContext.Features.Get<IHttpActivityFeature>();
                        // Requires an activity feature with a current Activity and a non-null
                        // deserialized body; if either is missing, these null-forgiving accesses
                        // throw.
                        httpActivityFeature!.Activity!.SetTag("Lorronix.Session.Id",
                            sessionCreateResponse!.SessionId);


                        // Deserializing left the position at the end, so it is rewound again;
                        // without this the copy below would send an empty body.
                        stream.Position = 0;
                    }

                    // Runs for every status code, so the client receives the buffered body whether
                    // or not it was parsed.
                    await stream.CopyToAsync(originalBodyStream, httpContext.RequestAborted);
                }
                finally
                {
                    // Restores the original stream even if the endpoint or the parsing throws, so
                    // later middleware writes to the real response.
                    httpContext.Response.Body = originalBodyStream;
                }
            }
            else
            {
                await next(httpContext);
            }
        });
    }

    private static async Task ProcessCreateSession(HttpContext httpContext)
    {
        var jsonOptions = httpContext.RequestServices
            .GetRequiredService<IOptions<JsonOptions>>()
            .Value;

        // Buffering lets the body be read here and then read again by the endpoint after the
        // rewind below.
        httpContext.Request.EnableBuffering();
        SessionCreateRequestModel? sessionCreateRequest;
        try
        {
            sessionCreateRequest =
                await JsonSerializer.DeserializeAsync<SessionCreateRequestModel>(httpContext.Request.Body,
                    jsonOptions.SerializerOptions,
                    httpContext.RequestAborted);
        }
        catch (JsonException)
        {
            // Malformed JSON is treated like a missing body: no tags are set and the request
            // continues.
            sessionCreateRequest = null;
        }

        httpContext.Request.Body.Seek(0, SeekOrigin.Begin);

        // Without an application block nothing is tagged, not even the scenes.
        if (sessionCreateRequest?.Application == null)
        {
            return;
        }

        var httpActivityFeature = httpContext.Features.Get<IHttpActivityFeature>();

        httpActivityFeature!.Activity!
            .SetTag("Lorronix.Session.Application.Id", sessionCreateRequest.Application.Identifier)
            .SetTag("Lorronix.Session.Application.Name", sessionCreateRequest.Application.Name)
            .SetTag("Lorronix.Session.Application.Version", sessionCreateRequest.Application.Version);

        // Each scene tag holds an array in scene order, so index i of the id, name and version
        // tags describes the same scene.
        if (sessionCreateRequest.Scenes != null)
        {
            httpActivityFeature.Activity
                .SetTag("Lorronix.Session.Scene.Id",
                    sessionCreateRequest.Scenes.Select(s => s.Identifier).ToArray())
                .SetTag("Lorronix.Session.Scene.Name",
                    sessionCreateRequest.Scenes.Select(s => s.Name).ToArray())
                .SetTag("Lorronix.Session.Scene.Version",
                    sessionCreateRequest.Scenes.Select(s => s.Version).ToArray());
        }
    }

    private static async Task ProcessDeleteSession(HttpContext httpContext)
    {
        var sessionDataManager = httpContext.RequestServices.GetRequiredService<ISessionDataManager>();

        var match = SessionIdRegex.Match(httpContext.Request.Path);
        var sessionId = match.Groups["SessionId"].Value;

        var result = await sessionDataManager.Get(sessionId);

        // An unknown id leaves the activity untagged, but the request still goes on to the
        // endpoint.
        if (result.IsFailed)
        {
            return;
        }

        var session = result.Value;

        var httpActivityFeature = httpContext.Features.Get<IHttpActivityFeature>();

        httpActivityFeature!.Activity!
            .SetTag("Lorronix.Session.Id", sessionId)
            .SetTag("Lorronix.Session.Application.Id", session.Application.Identifier)
            .SetTag("Lorronix.Session.Application.Name", session.Application.Name)
            .SetTag("Lorronix.Session.Application.Version", session.Application.Version);

        if (session.Scenes != null)
        {
            httpActivityFeature.Activity
                .SetTag("Lorronix.Session.Scene.Id",
                    session.Scenes.Select(s => s.Identifier).ToArray())
                .SetTag("Lorronix.Session.Scene.Name",
                    session.Scenes.Select(s => s.Name).ToArray())
                .SetTag("Lorronix.Session.Scene.Version",
                    session.Scenes.Select(s => s.Version).ToArray());
        }

        var timeProvider = httpContext.RequestServices.GetRequiredService<TimeProvider>();

        // The duration is the elapsed time since the session's Date, in 100 ns ticks; a session
        // created 90 seconds earlier gives 900000000. The DateTimeOffset constructor reads
        // session.Date according to its DateTime Kind.
        httpActivityFeature.Activity.SetTag("Lorronix.Session.Duration",
            (timeProvider.GetUtcNow() - new DateTimeOffset(session.Date)).Ticks);
    }
}
