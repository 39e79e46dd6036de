// Stand-in for the licence server (can't be had here): it always refuses. Without a bearer token it answers 401,
// with one it answers 403; it never issues an activation token.
// Start: `dotnet run --project stubs/LicenseServerStandIn -- --urls http://127.0.0.1:8084`.
namespace LicenseServerStandIn;

public static class LicenseServer
{
    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        app.MapPost("/api/activation/{operation}", (HttpRequest request) =>
            request.Headers.Authorization.ToString().StartsWith("Bearer ", StringComparison.Ordinal)
                ? Results.Problem("The licence is not valid for this machine.", statusCode: StatusCodes.Status403Forbidden)
                : Results.Problem("No licence token was sent.", statusCode: StatusCodes.Status401Unauthorized));
        return app;
    }

    private static Task Main(string[] args) => Create(args).RunAsync();
}
