/*
 * Hosts the real sessions Program in memory for tests. Each factory uses its own temp SQLite file
 * unless the given settings override it, and every Serilog event is kept so tests can assert on
 * logs. Helpers mint tokens through /api/token, build authenticated HTTP clients, create a
 * standard two-scene session and open long-polling hub connections over the in-memory handler. A
 * hub filter swaps in an emptied HttpContext on disconnect. The assembly attribute turns off
 * parallel runs for the whole test assembly.
 */
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Features;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Serilog.Core;
using Serilog.Events;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Lorronix.Sessions.Server.Tests;

/// <summary>The real Program on its own SQLite file (or the settings a test gives), with every log event kept.</summary>
public class SessionsServerFactory(Dictionary<string, string?>? settings = null) : WebApplicationFactory<Program>
{
    /// <summary>
    /// A new GUID per factory, so no two factories share a database file.
    /// </summary>
    private readonly string _database = Path.Combine(Path.GetTempPath(), $"lx-sessions-{Guid.NewGuid():N}.db");

    public ConcurrentQueue<LogEvent> Logs { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment("Development");
        // Set before the test's own settings, because with UseSetting the last value for a key
        // wins. A Database:ConnectionString from a test therefore replaces this one.
        builder.UseSetting("Database:ConnectionString", $"Data Source={_database}");
        // Null settings are treated as an empty dictionary.
        foreach (var (key, value) in settings ?? [])
            builder.UseSetting(key, value);
        builder.ConfigureServices(services =>
        {
            // Every event the sink receives is queued in Logs, which tests read after the fact.
            services.AddSingleton<ILogEventSink>(new Sink(Logs));
            // Added to every hub, so all disconnects in tests go through RequestGoneFilter.
            services.Configure<HubOptions>(options => options.AddFilter(new RequestGoneFilter()));
        });
    }

    public async Task<HttpClient> ClientFor(string organizationId, string userId, string version = "1.2.3")
    {
        var client = CreateClient();
        var token = await Token(organizationId, userId);
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        client.DefaultRequestHeaders.Add("X-Lorronix-Version", version);
        return client;
    }

    /// <summary>
    /// Posts the ids as JSON and returns the raw response body as the token. A non-success status
    /// throws. sessionId defaults to "default".
    /// </summary>
    public async Task<string> Token(string organizationId, string userId, string sessionId = "default")
    {
        var response = await CreateClient().PostAsJsonAsync("/api/token", new { organizationId, userId, sessionId });
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// A null sessionId is sent as-is and the id the server returns is used. The scene list and
    /// defaultSceneIndex 1 make s2 the default scene. On failure the assertion message is the
    /// response body.
    /// </summary>
    public static async Task<string> CreateSession(HttpClient client, string? sessionId = null)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, "/api/sessions")
        {
            Content = JsonContent.Create(new
            {
                sessionId,
                description = "test",
                application = new { identifier = "app", name = "App", version = "1.0" },
                scenes = new[] { new { identifier = "s1", fileName = "s1.scene", name = "One", version = "1" }, new { identifier = "s2", fileName = "s2.scene", name = "Two", version = "1" } },
                defaultSceneIndex = 1,
            }),
        };
        var response = await client.SendAsync(request);
        Xunit.Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        return (await response.Content.ReadFromJsonAsync<JsonObject>())!["sessionId"]!.GetValue<string>();
    }

    /// <summary>
    /// Long polling through Server.CreateHandler keeps all traffic in memory. The token goes
    /// through AccessTokenProvider, and the session and client ids are sent as headers on each
    /// request.
    /// </summary>
    public HubConnection Hub(string token, string sessionId, string clientId) =>
        new HubConnectionBuilder().WithUrl(new Uri(Server.BaseAddress, "hub"), options =>
        {
            options.HttpMessageHandlerFactory = _ => Server.CreateHandler();
            options.Transports = HttpTransportType.LongPolling;
            options.AccessTokenProvider = () => Task.FromResult<string?>(token);
            options.Headers["X-Lorronix-SessionId"] = sessionId;
            options.Headers["X-Lorronix-Client-Id"] = clientId;
        }).Build();

    /// <summary>
    /// Pooled SQLite connections can keep the file open, so the pools are cleared before the file
    /// is deleted.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(_database);
    }

    /// <summary>As on Kestrel when a client drops: the request is disposed before the hub hears of the disconnect.</summary>
    private sealed class RequestGoneFilter : IHubFilter
    {
        /// <summary>
        /// Replaces the connection's HttpContext with a fresh one whose features have been
        /// released, then runs the rest of the disconnect pipeline. Any disconnect handler that
        /// reads the request sees one with nothing left.
        /// </summary>
        public Task OnDisconnectedAsync(HubLifetimeContext context, Exception? exception, Func<HubLifetimeContext, Exception?, Task> next)
        {
            var gone = new DefaultHttpContext();
            gone.Uninitialize();
            context.Context.Features.Get<IHttpContextFeature>()!.HttpContext = gone;
            return next(context, exception);
        }
    }

    private sealed class Sink(ConcurrentQueue<LogEvent> logs) : ILogEventSink
    {
        public void Emit(LogEvent logEvent) => logs.Enqueue(logEvent);
    }
}

public static class Wait
{
    /// <summary>Polls until the condition holds, failing after ten seconds.</summary>
    public static async Task Until(Func<bool> condition)
    {
        // Up to 200 polls 50 ms apart. The assert checks once more after the loop, so a condition
        // that becomes true on the last wait still passes.
        for (var i = 0; i < 200 && !condition(); i++)
            await Task.Delay(50);
        Xunit.Assert.True(condition());
    }
}
