// Stand-in for the Unity (or Unreal) application that the Player launches; no engine runs here. It takes the
// arguments and environment the Player passes, gets a token from the Player's local server (--communicationHost),
// connects to its "/query" WebSocket, prints the type of each message it receives, and exits when told
// "ExitSession" (for its machine, when the message names targets).
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text.Json;

var arguments = new Dictionary<string, string>(StringComparer.Ordinal);
for (var i = 0; i < args.Length; i++)
{
    if (args[i].StartsWith("--", StringComparison.Ordinal))
    {
        arguments[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("--", StringComparison.Ordinal) ? args[++i].Trim('"') : "";
    }
}

Console.WriteLine("Started: " + string.Join(' ', args));
foreach (var name in new[] { "KeycloakRefreshToken", "NextcloudUserName", "NextcloudAppPassword" })
{
    if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
    {
        Console.WriteLine("Environment: " + name);
    }
}

if (!arguments.TryGetValue("--communicationHost", out var communicationHost))
{
    Console.Error.WriteLine("Missing --communicationHost");
    return 2;
}

var machineName = arguments.GetValueOrDefault("--machineName", Environment.MachineName);
var host = new Uri(communicationHost);

using var httpClient = new HttpClient { BaseAddress = host };
using var tokenResponse = await httpClient.PostAsJsonAsync("api/token", new { MachineName = machineName, ClientId = "Unity" });
tokenResponse.EnsureSuccessStatusCode();
var token = (await tokenResponse.Content.ReadAsStringAsync()).Trim('"');

using var webSocket = new ClientWebSocket();
webSocket.Options.SetRequestHeader("Authorization", "Bearer " + token);
await webSocket.ConnectAsync(new UriBuilder(host) { Scheme = host.Scheme == "https" ? "wss" : "ws", Path = "query" }.Uri, CancellationToken.None);
Console.WriteLine("Connected");

var buffer = new byte[64 * 1024];
while (webSocket.State == WebSocketState.Open)
{
    using var received = new MemoryStream();
    WebSocketReceiveResult result;
    do
    {
        result = await webSocket.ReceiveAsync(buffer, CancellationToken.None);
        received.Write(buffer, 0, result.Count);
    }
    while (!result.EndOfMessage);

    if (result.MessageType == WebSocketMessageType.Close)
    {
        break;
    }

    // The server sends an array of serialized messages {"Type": ..., "Data": ...}.
    foreach (var item in JsonDocument.Parse(received.ToArray()).RootElement.EnumerateArray())
    {
        using var message = JsonDocument.Parse(item.GetString()!);
        var type = message.RootElement.GetProperty("Type").GetString();
        Console.WriteLine("Message: " + type);

        if (type == "ExitSession" && IsTarget(message.RootElement, machineName))
        {
            await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "ExitSession", CancellationToken.None);
            Console.WriteLine("Exited");
            return 0;
        }
    }
}

Console.Error.WriteLine("Connection closed");
return 1;

static bool IsTarget(JsonElement message, string machineName)
    => !message.TryGetProperty("Data", out var data) || data.ValueKind != JsonValueKind.Object
        || !data.TryGetProperty("Targets", out var targets) || targets.ValueKind != JsonValueKind.Array
        || targets.EnumerateArray().Any(t => string.Equals(t.GetString(), machineName, StringComparison.OrdinalIgnoreCase));
