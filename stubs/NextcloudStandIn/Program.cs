// Stand-in for a Nextcloud server (can't be had here): start with
// `dotnet run --project stubs/NextcloudStandIn -- --urls http://127.0.0.1:8081 --Nextcloud:Users:alice=secret`.
namespace NextcloudStandIn;

internal static class Program
{
    private static Task Main(string[] args) => NextcloudServer.Create(args).RunAsync();
}
