// Stand-in for the Content API (can't be had here): start with
// `dotnet run --project stubs/ContentApiStandIn -- --urls http://127.0.0.1:8082 --ContentApi:DataPath=/path/to/data`.
namespace ContentApiStandIn;

internal static class Program
{
    private static Task Main(string[] args) => ContentApiServer.Create(args).RunAsync();
}
