/*
 * Runs the sessions server in-process on Kestrel with its own SQLite file and drives it through
 * the client library, registered the way the Player registers it. A new server and client provider
 * are built for every test and disposed afterwards. SignIn gets a token from the server and stores
 * it in IdentityContext, so later session and hub calls carry it. Status changes are recorded in
 * _statuses for checks on their order, and Wait.Until polls for the counts and states that the hub
 * pushes.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Lorronix.Communication.Protocols.SignalR;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Identity;
using Lorronix.Library.Sessions.Clients;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Library.Sessions.Services;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorronix.Library.Sessions.Tests;

/// <summary>The real sessions server (Lorronix.Sessions.Server's Program) on Kestrel, a free local port and its own SQLite file.</summary>
public sealed class SessionsServer : WebApplicationFactory<Program>
{
    /// <summary>
    /// A unique file name per server, so servers never share data; the file is deleted on dispose.
    /// </summary>
    private readonly string _database = Path.Combine(Path.GetTempPath(), $"lx-client-{Guid.NewGuid():N}.db");

    public SessionsServer()
    {
        // Kestrel on port 0 gives a real socket on a free port, which the raw SignalR connection
        // in the test reaches over the network. StartServer runs in the constructor so that
        // Address works right away.
        UseKestrel(0);
        StartServer();
    }

    /// <summary>
    /// The trailing slash makes "hub" resolve under the server's base address.
    /// </summary>
    public Uri Address => new(Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment("Development");
        builder.UseSetting("Database:ConnectionString", $"Data Source={_database}");
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Pooled SQLite connections can hold the file open, so the pools are cleared before the
        // file is deleted.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        System.IO.File.Delete(_database);
    }
}

public sealed class SessionsClientTests : IDisposable
{
    /// <summary>
    /// The field initializer starts the server before the constructor body reads its Address.
    /// </summary>
    private readonly SessionsServer _server = new();
    private readonly ServiceProvider _client;
    /// <summary>
    /// Every SessionStatus from SessionStatusChangedMessage, in the order received.
    /// </summary>
    private readonly List<SessionStatus> _statuses = [];

    public SessionsClientTests()
    {
        var data = Directory.CreateTempSubdirectory("lx-client-").FullName;
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Session:Url"] = _server.Address.ToString(),
            ["Communication:ClientId"] = "Player",
            ["FileService:UserDataPath"] = data,
            ["FileService:ApplicationDataPath"] = data,
            ["FileService:MaximumCompressionRatio"] = "50",
        }).Build();
        // The services the Player's start registers around the sessions client.
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IMessenger>(new StrongReferenceMessenger());
        services.AddSingleton<IEnvironmentVariableProvider>(new SystemEnvironmentProvider());
        services.AddCommunicationConfiguration(configuration);
        services.AddCultureInfoProvider();
        services.AddVersionProvider();
        services.AddWebProxyService();
        services.AddSerialization();
        services.AddFiles(configuration);
        services.Configure<Lorronix.Library.File.Files.FileOptions>(o => o.ApplicationVersionProvider = _ => "3.2");
        services.AddUserSettings();
        services.AddIdentity(configuration);
        services.Configure<HubClientOptions>(o => o.ConnectionTimeout = 10);
        services.AddLorronixLocalization(configuration);
        services.AddSessions(configuration);
        services.AddSessionModeService(configuration, "SessionsConfiguration");
        _client = services.BuildServiceProvider();
        // Registered on the singleton messenger, so status messages sent by the session services
        // land in _statuses.
        _client.GetRequiredService<IMessenger>().Register<SessionStatusChangedMessage>(this, (_, m) => _statuses.Add(m.SessionStatus));
    }

    public void Dispose()
    {
        _client.Dispose();
        _server.Dispose();
    }

    private async Task<string> SignIn(string userId)
    {
        // The token is issued for organization org-1 and session "default"; it is stored through
        // UpdateAccessToken for the client services and also returned for the raw hub connection.
        var token = await _client.GetRequiredService<ITokenClient>().AuthAsync(new LoginViewModel { OrganizationId = "org-1", UserId = userId, SessionId = "default" });
        await _client.GetRequiredService<IOptions<IdentityContext>>().Value.UpdateAccessToken(token);
        return token;
    }

    [Fact]
    public async Task Sessions_AreListedCreatedUpdatedJoinedAndDeleted_WithThePushedUpdates()
    {
        var token = await SignIn("user-1");
        var sessions = _client.GetRequiredService<ISessionService>();
        var modes = _client.GetRequiredService<ISessionModeService>();

        // Create returns the new session's id.
        var id = (await sessions.Create(new CreateSessionData { Description = "Training", Application = new("app", "App", "1.0"), Mode = SessionMode.Local }, default)).Value;
        var version = _client.GetRequiredService<IVersionProvider>().GetVersion().ToString();
        // The update goes straight through the generated client with the app's version, and the
        // listing must then show the new description and version 1.1.
        await _client.GetRequiredService<ISessionsClient>().PutAsync(id, version, new SessionUpdateRequestModel
        {
            Description = "Updated", Application = new Clients.Application { Identifier = "app", Name = "App", Version = "1.1" },
        });

        var listed = Assert.Single((await sessions.GetAllSessions(true, default)).Value);
        Assert.Equal((id, "Updated", "1.1", SessionMode.Local, "user-1"), (listed.SessionId, listed.Description, listed.Application.Version, listed.Mode, listed.UserId));
        // user-1 created the session and is the signed-in user, so it counts as the owner.
        Assert.True(sessions.IsSessionOwner(listed));

        Assert.True((await sessions.Join((await sessions.Get(id, default)).Value, default)).IsSuccess);
        Assert.True(sessions.IsInSession);
        // Joining and then Joined are both recorded by the time Join returns.
        Assert.Equal([SessionStatus.Joining, SessionStatus.Joined], _statuses);
        // The counts reach this client once the server holds its connection.
        await Wait.Until(() => sessions.CurrentConnections == 0);

        // A second hub connection for the same session uses the same token and calls itself Unity;
        // its arrival and departure drive the counts this client observes.
        await using (var unity = new HubConnectionBuilder().WithUrl(new Uri(_server.Address, "hub"), o =>
        {
            o.AccessTokenProvider = () => Task.FromResult<string?>(token);
            o.Headers["X-Lorronix-SessionId"] = id;
            o.Headers["X-Lorronix-Client-Id"] = "Unity";
        }).Build())
        {
            await unity.StartAsync();
            await Wait.Until(() => sessions.CurrentConnections == 1 && sessions.CurrentOrganizationConnections == 1);
        }
        // Disposing the Unity connection brings the session count back to 0.
        await Wait.Until(() => sessions.CurrentConnections == 0);

        Assert.True((await sessions.Delete(id, default)).IsSuccess);
        // Deleting the session ends the membership and reports Stopped; afterwards no session is
        // listed and the mode service holds nothing for the id.
        await Wait.Until(() => !sessions.IsInSession && _statuses.Contains(SessionStatus.Stopped));
        Assert.Empty((await sessions.GetAllSessions(false, default)).Value);
        Assert.Null(modes.Get(id));
    }

    [Fact]
    public async Task Leaving_IsReportedAsLeft_AndAnUnknownSessionFailsWithTheServersDetail()
    {
        await SignIn("user-2");
        var sessions = _client.GetRequiredService<ISessionService>();
        var consumer = _client.GetRequiredService<ISessionConsumerService>();
        var id = (await sessions.Create(new CreateSessionData { Application = new("app", "App", "1.0"), Mode = SessionMode.Cloud }, default)).Value;

        // Join and Leave here go through the consumer service, which takes the session id instead
        // of session data.
        Assert.True((await consumer.Join(id, default)).IsSuccess);
        Assert.True((await consumer.Leave(default)).IsSuccess);
        await Wait.Until(() => _statuses.Contains(SessionStatus.Left));
        // Leaving reports Left but never Stopped, which the other test sees only after a deletion.
        Assert.DoesNotContain(SessionStatus.Stopped, _statuses);

        var missing = await sessions.Get("missing", default);
        Assert.True(missing.IsFailed);
        // The error message carries the requested id.
        Assert.Contains("missing", missing.Errors[0].Message);
        Assert.True((await consumer.Join("missing", default)).IsFailed);
        // A failed join leaves the consumer outside any session.
        Assert.False(consumer.IsInSession);
        Assert.True((await sessions.Delete("missing", default)).IsFailed);
    }

    [Fact]
    public void SessionContent_WithScenesSharingAnIdentifier_IsRefused_WithTheirFileNames()
    {
        var validation = _client.GetRequiredService<ISessionContentValidationService>();

        // The two lobby scenes are refused, and their file names are listed comma-separated on one
        // " - " line after the header; hall has a unique identifier and does not appear.
        Assert.False(validation.ValidateSessionContent([new("lobby", "a.lorronix", "A", "1"), new("hall", "h.lorronix", "H", "1"), new("lobby", "b.lorronix", "B", "2")], out var error));
        Assert.Equal($"The following scenes contain duplicate identifiers:{Environment.NewLine} - a.lorronix, b.lorronix{Environment.NewLine}", error);
        // Identifiers are compared case-sensitively, so lobby and Lobby are accepted with an empty
        // error.
        Assert.True(validation.ValidateSessionContent([new("lobby", "a.lorronix", "A", "1"), new("Lobby", "b.lorronix", "B", "1")], out error));
        Assert.Empty(error);
    }
}

internal static class Wait
{
    /// <summary>Polls until the condition holds, failing after thirty seconds.</summary>
    public static async Task Until(Func<bool> condition)
    {
        // 600 tries with 50 ms between them gives about thirty seconds; the final Assert checks
        // the condition again, so a timeout shows up as an assertion failure.
        for (var i = 0; i < 600 && !condition(); i++)
            await Task.Delay(50);
        Assert.True(condition());
    }
}
