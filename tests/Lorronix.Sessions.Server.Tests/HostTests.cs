/*
 * Tests the sessions server host through SessionsServerFactory: database creation and auditing,
 * the scheduled inactivity cleanup, logging of networking servers at start and on reload, session
 * tags on request logs, the basic-auth debug pages and the split OpenAPI documents. Each test gets
 * a new factory, with ASP.NET Core logging raised to Information so request logs reach the
 * captured Logs, and Dispose releases it. Sessions opens a fresh scope for each call, so every
 * check reads the database through its own context.
 */
using System.Net;
using System.Net.Http.Headers;
using Lorronix.Sessions.Persistence;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Xunit;

namespace Lorronix.Sessions.Server.Tests;

public class HostTests : IDisposable
{
    private readonly SessionsServerFactory _factory = new(new() { ["Logging:LogLevel:Microsoft.AspNetCore"] = "Information" });

    public void Dispose() => _factory.Dispose();

    private async Task Sessions(Func<SessionsDbContext, Task> action)
    {
        await using var scope = _factory.Services.CreateAsyncScope();
        await action(scope.ServiceProvider.GetRequiredService<SessionsDbContext>());
    }

    [Fact]
    public async Task Start_CreatesTheDatabaseAndChangesAreAudited()
    {
        // Zero sessions right after start shows the database exists and starts out empty.
        await Sessions(async db => Assert.Equal(0, await db.Sessions.CountAsync()));

        var sessionId = await SessionsServerFactory.CreateSession(await _factory.ClientFor("org-1", "user-1"));

        await Sessions(async db =>
        {
            var audit = await db.AuditLogs.ToListAsync();
            Assert.Contains(audit, a => a.OrganizationId == "org-1" && a.UserId == "user-1" && a.Data.Contains(sessionId));
            // Audit data names the table a change touched, and creating a session also writes to
            // Scenes.
            Assert.Contains(audit, a => a.Data.Contains("\"Table\":\"Scenes\""));
        });
    }

    [Fact]
    public async Task InactivityJob_DeletesOnlyIdleUnconnectedSessions()
    {
        var client = await _factory.ClientFor("org-1", "user-1");
        var idle = await SessionsServerFactory.CreateSession(client);
        var connected = await SessionsServerFactory.CreateSession(client);
        var recent = await SessionsServerFactory.CreateSession(client);
        // An open hub connection on the second session marks it as connected.
        await using var hub = _factory.Hub(await _factory.Token("org-1", "user-1"), connected, "Unity");
        await hub.StartAsync();
        // Backdates activity by two days for every session except recent, so idle and connected
        // both look stale and only the hub connection tells them apart.
        await Sessions(db => db.Sessions.Where(s => s.SessionId != recent)
            .ExecuteUpdateAsync(s => s.SetProperty(x => x.LastActivity, DateTime.UtcNow.AddDays(-2))));

        var scheduler = await _factory.Services.GetRequiredService<ISchedulerFactory>().GetScheduler();
        // Triggers the single registered job directly instead of waiting for its schedule; Single
        // throws unless there is exactly one job key.
        await scheduler.TriggerJob((await scheduler.GetJobKeys(GroupMatcher<JobKey>.AnyGroup())).Single());

        // The job runs asynchronously, so the test waits for its log entry before reading the
        // database.
        await Wait.Until(() => _factory.Logs.Any(e => e.MessageTemplate.Text.StartsWith("Deleted session count")));
        await Sessions(async db => Assert.Equal(
            new[] { connected, recent }.Order(),
            (await db.Sessions.Select(s => s.SessionId).ToListAsync()).Order()));
        Assert.DoesNotContain(idle, await client.GetStringAsync("/api/sessions"));
    }

    [Fact]
    public async Task NetworkingServers_AreLoggedAtStartAndOnChange()
    {
        // Creating a client starts the server, and its startup log carries the configured
        // networking URL.
        _factory.CreateClient();
        Assert.Contains(_factory.Logs, e => e.RenderMessage().Contains("http://127.0.0.1:5080/"));

        var configuration = (IConfigurationRoot)_factory.Services.GetRequiredService<IConfiguration>();
        // Setting a key on the root and calling Reload raises change notifications, which the
        // server logs with the new URL.
        configuration["Services:NetworkingHost:Versions:0:Servers:0:Urls:0"] = "http://changed.test/";
        configuration.Reload();

        await Wait.Until(() => _factory.Logs.Any(e => e.RenderMessage().Contains("http://changed.test/")));
    }

    [Fact]
    public async Task Telemetry_TagsSessionRequestLogs()
    {
        var client = await _factory.ClientFor("org-1", "user-1");
        var sessionId = await SessionsServerFactory.CreateSession(client);
        await client.DeleteAsync($"/api/sessions/{sessionId}");

        // Logged property values render with quotes, hence Contains here and the quoted strings in
        // the comparisons below.
        var tagged = _factory.Logs.Where(e => e.Properties.TryGetValue("Lorronix.Session.Id", out var id) && id.ToString().Contains(sessionId)).ToList();
        Assert.Contains(tagged, e => e.Properties["Lorronix.Session.Application.Name"].ToString() == "\"App\"" && !e.Properties.ContainsKey("Lorronix.Session.Duration"));
        Assert.Contains(tagged, e => e.Properties.ContainsKey("Lorronix.Session.Duration") && e.Properties.ContainsKey("Lorronix.Session.Scene.Id"));
        Assert.Contains(_factory.Logs, e => e.Properties.TryGetValue("Lorronix.Organization.Id", out var org) && org.ToString() == "\"org-1\"");
    }

    [Fact]
    public async Task Debug_ListsAndDeletesSessionsWithBasicAuth()
    {
        var sessionId = await SessionsServerFactory.CreateSession(await _factory.ClientFor("org-1", "user-1"));
        var debug = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        // The Basic scheme takes user:password as UTF-8 bytes, base64-encoded.
        debug.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String("debug:debug"u8.ToArray()));

        var page = await debug.GetStringAsync("/debug/sessions");
        // The delete endpoint answers with a redirect; auto-redirect is off so the 302 is visible.
        var delete = await debug.GetAsync($"/debug/sessions/delete?sessionId={sessionId}");
        // Switching to a wrong password makes the last request check that the debug page refuses
        // it.
        debug.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String("debug:wrong"u8.ToArray()));

        Assert.Contains(sessionId, page);
        Assert.Equal(HttpStatusCode.Redirect, delete.StatusCode);
        Assert.DoesNotContain(sessionId, await (await _factory.ClientFor("org-1", "user-1")).GetStringAsync("/api/sessions"));
        Assert.Equal(HttpStatusCode.Unauthorized, (await debug.GetAsync("/debug/sessions")).StatusCode);
    }

    [Fact]
    public async Task OpenApi_SplitsPublicAndAdminDocuments()
    {
        var client = _factory.CreateClient();

        var sessions = await client.GetStringAsync("/openapi/sessions.json");
        var admin = await client.GetStringAsync("/openapi/sessions_admin.json");

        // The public document lists only /api paths, and the admin document lists only /admin
        // paths.
        Assert.Contains("\"/api/Sessions/{sessionId}\"", sessions);
        Assert.DoesNotContain("/admin/sessions", sessions);
        Assert.Contains("\"/admin/sessions\"", admin);
        Assert.DoesNotContain("/api/Sessions", admin);
    }
}
