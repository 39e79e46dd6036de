/*
 * Runs the full create-and-read path on PostgreSQL instead of the default SQLite file. It then
 * checks, through the app's own DbContext, that the provider is Npgsql and that an audit row was
 * written for the caller. Each run uses a database with a fresh GUID in its name, and the finally
 * block drops that database whether or not the asserts pass.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Lorronix.Sessions.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lorronix.Sessions.Server.Tests;

/// <summary>Runs against the PostgreSQL server .ci/run starts; LORRONIX_TEST_POSTGRES overrides its connection string.</summary>
public class PostgreSqlTests
{
    [Fact]
    public async Task PostgreSqlProvider_StoresReadsAndAuditsSessions()
    {
        // The default connection string has no Database part; one is appended below.
        var server = Environment.GetEnvironmentVariable("LORRONIX_TEST_POSTGRES") ?? "Host=localhost;Username=lorronix;Password=lorronix";
        using var factory = new SessionsServerFactory(new()
        {
            ["Database:Provider"] = "PostgreSql",
            ["Database:ConnectionString"] = $"{server};Database=lx_sessions_{Guid.NewGuid():N}",
        });
        try
        {
            var client = await factory.ClientFor("org-1", "user-1");
            var sessionId = await SessionsServerFactory.CreateSession(client);

            var session = await client.GetFromJsonAsync<JsonObject>($"/api/sessions/{sessionId}");

            // CreateSession sends defaultSceneIndex 1, so the scene at that index in the response
            // must be the second one, s2.
            Assert.Equal("s2", session!["scenes"]![session["defaultSceneIndex"]!.GetValue<int>()]!["identifier"]!.GetValue<string>());
            await using var scope = factory.Services.CreateAsyncScope();
            var db = scope.ServiceProvider.GetRequiredService<SessionsDbContext>();
            Assert.Equal("Npgsql.EntityFrameworkCore.PostgreSQL", db.Database.ProviderName);
            Assert.True(await db.AuditLogs.AnyAsync(a => a.UserId == "user-1"));
        }
        finally
        {
            // A new scope is needed because the try block's scope has already been disposed by
            // this point.
            await using var scope = factory.Services.CreateAsyncScope();
            await scope.ServiceProvider.GetRequiredService<SessionsDbContext>().Database.EnsureDeletedAsync();
        }
    }
}
