// Stand-in for the update feed (can't be had here): serves the files of the folder "UpdateFeed:Path" (the appcast,
// its installers with their Ed25519 signatures written in the appcast, and the older updater's info JSON) as they are.
// Start: `dotnet run --project stubs/UpdateFeedStandIn -- --urls http://127.0.0.1:8083 --UpdateFeed:Path=/path/to/feed`.
using Microsoft.Extensions.FileProviders;

namespace UpdateFeedStandIn;

public static class UpdateFeedServer
{
    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var path = Path.GetFullPath(app.Configuration["UpdateFeed:Path"] ?? Directory.CreateTempSubdirectory("feed-").FullName);
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(path), ServeUnknownFileTypes = true });
        return app;
    }

    private static Task Main(string[] args) => Create(args).RunAsync();
}
