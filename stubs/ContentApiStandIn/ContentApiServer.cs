// Stand-in for the Content API (can't be had here): the calls that the applications clients make.
// "ContentApi:DataPath" is a folder holding applications.json (the catalogue: applications with
// their files and per-application encryption keys) and the files it names, served under files/.
// Every call but the file downloads (storage links) needs a bearer token.
using System.Text.Json.Nodes;

namespace ContentApiStandIn;

public static class ContentApiServer
{
    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var dataPath = app.Configuration["ContentApi:DataPath"] ?? Directory.CreateTempSubdirectory("content-").FullName;

        app.Use(async (context, next) =>
        {
            if (!context.Request.Path.StartsWithSegments("/files") && !context.Request.Headers.Authorization.ToString().StartsWith("Bearer ", StringComparison.Ordinal))
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }

            await next(context);
        });

        app.MapGet("/applications", (bool? includeFiles) =>
        {
            var catalogue = Path.Combine(dataPath, "applications.json");
            var applications = File.Exists(catalogue) ? JsonNode.Parse(File.ReadAllText(catalogue))!.AsArray() : [];
            if (includeFiles != true)
            {
                foreach (var application in applications.OfType<JsonObject>())
                {
                    application.Remove("files");
                }
            }

            return Results.Content(applications.ToJsonString(), "application/json");
        });

        app.MapGet("/files/{name}", (string name) =>
        {
            var path = Path.Combine(dataPath, "files", Path.GetFileName(name));
            return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
        });

        return app;
    }
}
