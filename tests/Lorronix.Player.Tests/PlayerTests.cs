/*
 * Exercises a Player host against a real sessions server. xUnit builds a new instance per test, so
 * each test gets its own server and data folder, and each test stops the hosts it starts.
 * CreateAndJoin signs in, then creates, reads back and joins a session. Play then starts the local
 * server, fills in the play data and waits until the launched process connects as a client. The
 * tests cover health-check pacing, language switching, launch arguments and environment, remote
 * stop and shutdown cleanup, the application provider with engine-specific session processing, and
 * the update feed path.
 */
using System.Diagnostics;
using CommunityToolkit.Mvvm.Messaging;
using Lorronix.Applications.Application;
using Lorronix.Applications.HealthCheck;
using Lorronix.Applications.Localization;
using Lorronix.Applications.Provider;
using Lorronix.Applications.Server;
using Lorronix.Applications.Server.Communication;
using Lorronix.Applications.Server.Configuration;
using Lorronix.Applications.State;
using Lorronix.Library.Content.Nextcloud;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Identity;
using Lorronix.Library.Sessions.Clients;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Messages;
using Lorronix.Library.Sessions.Services;
using Lorronix.Player.Library.Sessions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;

namespace Lorronix.Player.Tests;

public sealed class PlayerTests : IDisposable
{
    private readonly SessionsServer _server = new();
    private readonly string _data = Directory.CreateTempSubdirectory("lx-player-").FullName;

    // Hosts that joined a session are stopped, not disposed: the session's last status change may still reach them.
    public void Dispose() => _server.Dispose();

    /// <summary>
    /// Create and Get are unwrapped with .Value and only Join is asserted. The session returned is
    /// the copy read back from the server.
    /// </summary>
    private static async Task<IndexSessionData> CreateAndJoin(IHost host, SessionMode mode)
    {
        await PlayerHost.SignIn(host, "user-1");
        var sessions = host.Services.GetRequiredService<ISessionService>();
        var id = (await sessions.Create(new CreateSessionData { Application = new(PlayerHost.ApplicationId, "Demo", "3.2"), Mode = mode }, default)).Value;
        var session = (await sessions.Get(id, default)).Value;
        Assert.True((await sessions.Join(session, default)).IsSuccess);
        return session;
    }

    /// <summary>Starts the local server as the Player does after sign-in, then plays the joined session.</summary>
    private static async Task<IPlayService> Play(IHost host)
    {
        // The local server starts first, because the wait at the end needs the launched process to
        // connect to it as a client.
        await host.Services.GetRequiredService<IServerLauncherService>().Start(default);
        var play = host.Services.GetRequiredService<IPlayService>();
        play.Init();
        play.Data.AvatarName = "Jo Ann";
        play.Data.IsVR = true;
        play.Data.HandTracker = 1;
        Assert.True(play.CanStart);
        Assert.True((await play.Start(default)).IsSuccess);
        var clients = host.Services.GetRequiredService<IClientConnectionHandler>();
        // A client registered as machine "pc" with type "Unity" is how the test knows the launched
        // executable is up.
        await Until(() => clients.Contains("pc", "Unity"));
        return play;
    }

    /// <summary>
    /// Polls up to 300 times at 100 ms, about 30 seconds, then asserts once more, so a condition
    /// that stays false fails the assertion instead of timing out.
    /// </summary>
    private static async Task Until(Func<bool> condition)
    {
        for (var i = 0; i < 300 && !condition(); i++)
        {
            await Task.Delay(100);
        }

        Assert.True(condition());
    }

    [Fact]
    public async Task Health_check_pings_the_networking_server_at_the_pace_the_player_sets()
    {
        var pings = 0;
        await using var networking = WebApplication.CreateBuilder(["--urls", "http://127.0.0.1:0"]).Build();
        // Requests run on pool threads, so each GET to /health increments the counter atomically.
        networking.MapGet("/health", () => Interlocked.Increment(ref pings));
        await networking.StartAsync();
        var host = await PlayerHost.Start(_server, _data, settings: new() { ["HealthCheck:NetworkingHealthUri"] = networking.Urls.First() + "/health" });

        await host.Services.GetRequiredService<NetworkingHealthCheckInitializer>().Initialize(default);
        await Task.Delay(1000);

        // The first ping and the loop's first; the next waits DelayBetweenPings milliseconds.
        Assert.InRange(pings, 1, 2);
        await host.StopAsync();
    }

    [Fact]
    public async Task Player_texts_follow_the_language_switch()
    {
        var host = await PlayerHost.Start(_server, _data);
        var localization = host.Services.GetRequiredService<ILocalizationService>();
        var localizer = host.Services.GetRequiredService<IStringLocalizer>();
        try
        {
            Assert.Equal("Advanced information", localizer["Configuration_GlobalConfiguration"].Value);
            // The culture switch is process-wide, so the finally block restores English even when
            // an assertion fails.
            localization.SetCurrentCulture("eu-ES");
            Assert.Equal(("Informazio aurreratua", "Sesioa bukatu", "Hizkuntza"),
                (localizer["Configuration_GlobalConfiguration"].Value, localizer["SessionInfo_StopSession"].Value, localizer["General_Language"].Value));
        }
        finally
        {
            CultureSwitcher.Switch("en-US", "en-US");
        }

        await host.StopAsync();
    }

    [Fact]
    public async Task Play_launches_the_session_application_with_its_arguments_and_environment_and_stop_play_exits_it()
    {
        var host = await PlayerHost.Start(_server, _data);
        var contents = new List<SessionContentUpdatedMessage>();
        // Collects every SessionContentUpdatedMessage; the list itself is the registered
        // recipient.
        host.Services.GetRequiredService<IMessenger>().Register<List<SessionContentUpdatedMessage>, SessionContentUpdatedMessage>(contents, (list, message) => list.Add(message));
        // The refresh token and the credentials set here are checked later in the launched
        // process's environment.
        host.Services.GetRequiredService<IOptions<IdentityContext>>().Value.UpdateRefreshToken("refresh-1");
        var nextcloud = host.Services.GetRequiredService<IOptions<NextcloudContext>>().Value;
        (nextcloud.LoginName, nextcloud.AppPassword) = ("alice", "app-password");
        var state = host.Services.GetRequiredService<IPlayerStateProvider>();

        var session = await CreateAndJoin(host, SessionMode.Cloud);

        Assert.False(state.CanEdit);
        Assert.Equal(PlayerHost.ApplicationId, Assert.Single(contents).Application.Identifier);
        var play = await Play(host);
        // /proc exists only on Linux, so the argument and environment checks run only there; on
        // other systems the test still covers start and stop.
        if (OperatingSystem.IsLinux())
        {
            // Matching the session ID in the command line picks this test's process among any
            // others with the same name. A process that exits mid-read throws IOException and
            // counts as no match.
            var process = Process.GetProcessesByName("UnityStandIn").Single(p =>
            {
                try { return File.ReadAllText($"/proc/{p.Id}/cmdline").Contains(session.SessionId); } catch (IOException) { return false; }
            });
            // The cmdline and environ files are NUL-separated, so splitting on '\0' gives one
            // argument, or one NAME=value pair, per element.
            var arguments = File.ReadAllText($"/proc/{process.Id}/cmdline").Split('\0');
            var environment = File.ReadAllText($"/proc/{process.Id}/environ").Split('\0');
            var server = host.Services.GetRequiredService<IOptions<ServerCommunicationOptions>>().Value;
            // Each expected value must directly follow its flag, e.g. "--sessionId" at index i
            // means arguments[i + 1] holds the session ID. If a flag is missing, IndexOf returns
            // -1 and index 0 is compared instead, so the check fails.
            foreach (var (name, value) in new[] { ("--avatarName", "Jo Ann"), ("--tracker", "0"), ("--handTracker", "1"), ("--sessionId", session.SessionId),
                ("--machineName", "pc"), ("--environmentName", "Production"), ("--communicationHost", $"http://127.0.0.1:{server.Port}"), ("--sessionHost", _server.Address.ToString()) })
            {
                Assert.Equal(value, arguments[Array.IndexOf(arguments, name) + 1]);
            }

            Assert.Contains("KeycloakRefreshToken=refresh-1", environment);
            Assert.Contains("NextcloudUserName=alice", environment);
            Assert.Contains("NextcloudAppPassword=app-password", environment);
        }

        await host.Services.GetRequiredService<ISessionFinishHandler>().StopInJoinedSession();

        // The process exit shows up by polling IsRunning, and afterwards play can start again.
        await Until(() => !play.IsRunning);
        Assert.True(play.CanStart);
        await host.StopAsync();
    }

    [Fact]
    public async Task Remote_stop_exits_the_application_and_shutdown_deletes_the_owned_cloud_session_and_clears_the_folders()
    {
        var host = await PlayerHost.Start(_server, _data);
        // Start alone creates the user and logs folders under the data path.
        Assert.True(Directory.Exists(Path.Combine(_data, "user")) && Directory.Exists(Path.Combine(_data, "logs")));
        var state = host.Services.GetRequiredService<IPlayerStateProvider>();
        // The result is discarded; the call only makes the container create the handler before the
        // session is stopped.
        host.Services.GetRequiredService<ISessionFinishHandler>();
        var stopped = await CreateAndJoin(host, SessionMode.Cloud);
        var play = await Play(host);

        // Another device of the owner stops the session: the server closes it and its hub tells this Player.
        await host.Services.GetRequiredService<ISessionsClient>().DeleteAsync(stopped.SessionId);

        await Until(() => !play.IsRunning);
        // After the remote stop, the state allows editing again.
        Assert.True(state.CanEdit);

        var owned = await CreateAndJoin(host, SessionMode.Cloud);
        // Started without waiting for a client; the check below only needs the extracted
        // application folder.
        await play.Start(default);
        var applications = Path.Combine(_data, "applications");
        Assert.NotEmpty(Directory.GetDirectories(applications));
        await host.StopAsync();

        // Stopping the host removes the extracted application folders.
        Assert.Empty(Directory.GetDirectories(applications));
        // A second host, with a fresh data folder and the same user, reads the server's session
        // list to show that shutdown deleted the owned session.
        var other = await PlayerHost.Start(_server, Directory.CreateTempSubdirectory("lx-player-").FullName);
        await PlayerHost.SignIn(other, "user-1");
        Assert.DoesNotContain((await other.Services.GetRequiredService<ISessionService>().GetAllSessions(true, default)).Value, s => s.SessionId == owned.SessionId);
        await other.StopAsync();
    }

    [Fact]
    public async Task Provider_lists_the_downloaded_application_as_local_and_a_cloud_session_of_an_Unreal_application_gets_the_networking_host()
    {
        using var host = await PlayerHost.Start(_server, _data, engine: "Unreal");
        var provider = host.Services.GetRequiredService<IApplicationProvider>();

        // The null-forgiving operator assumes Update finds the packaged application.
        var application = (await provider.Update(PlayerHost.ApplicationId, default))!;
        // The host is stopped before the checks, but its service provider stays usable until
        // disposal, so the processors can still be resolved.
        await host.StopAsync();

        Assert.NotNull(application.LocalData);
        Assert.Null(application.CloudData);
        var processors = host.Services.GetServices<ISessionIndexDataProcessor>().ToArray();
        // Runs every registered processor over a new session record for the given mode.
        IndexSessionData Processed(SessionMode mode)
        {
            var data = new IndexSessionData { Mode = mode, Application = new(PlayerHost.ApplicationId, "Demo", "3.2") };
            foreach (var processor in processors) processor.Process(data);
            return data;
        }

        // A cloud session gets the networking URL from the copied appsettings file; a local
        // session gets none.
        Assert.Equal("http://127.0.0.1:5080/", Processed(SessionMode.Cloud).NetworkingHostUrl);
        Assert.Null(Processed(SessionMode.Local).NetworkingHostUrl);
    }

    [Theory]
    [InlineData("Production", true)]
    [InlineData("Development", false)]
    public async Task Update_check_asks_the_feed_of_this_version_outside_development(string environment, bool versioned)
    {
        var requested = new List<string>();
        var feed = WebApplication.Create();
        feed.Urls.Add("http://127.0.0.1:0");
        // Records each request path and answers 404, so the update check finds no feed and returns
        // false.
        feed.Run(context => { requested.Add(context.Request.Path); context.Response.StatusCode = 404; return Task.CompletedTask; });
        await feed.StartAsync();
        using var host = await PlayerHost.Start(_server, _data, environment, new()
        {
            ["Updates:Url"] = feed.Urls.First() + "/{0}/", ["Updates:InfoEndpoint"] = "info/",
            ["Sparkle:AppCastFileName"] = "appcast.xml", ["Sparkle:PublicKey"] = Convert.ToBase64String(new byte[32]), ["Sparkle:InstallerArguments"] = "/S",
        });
        var version = host.Services.GetRequiredService<IVersionProvider>().GetMajorBaseShortVersionString();

        Assert.False(await host.Services.GetRequiredService<IApplicationUpdateService>().CheckUpdates(default));

        // Outside development, {0} in Updates:Url is replaced by the version, e.g. a version
        // string 3.2 gives /3.2/info/appcast.xml. In development the placeholder stays, and its
        // braces arrive URL-encoded as %7B and %7D.
        Assert.Equal(versioned ? $"/{version}/info/appcast.xml" : "/%7B0%7D/info/appcast.xml", Assert.Single(requested));
        await host.StopAsync();
        await feed.DisposeAsync();
    }
}
