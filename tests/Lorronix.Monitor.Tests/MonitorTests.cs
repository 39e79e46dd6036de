/*
 * Exercises the Monitor library against a control server run by MonitorSetup: discovery, the
 * equipment check, the hub connection and its reconnects, launching and stopping processes, the
 * local networking server, system commands and the update check. Each test starts its own setup
 * with await using, which disposes it when the test ends. The test reads what the Monitor reported
 * through setup.Sent and setup.Statuses. Waiting is done by polling with MonitorSetup.Until,
 * except where a test must show that nothing further happens.
 */
using Lorronix.Applications.Application;
using Lorronix.Communication.Context;
using Lorronix.Library.Processes;
using Lorronix.Library.Services.Scenes.NativeAssemblies;
using Lorronix.Monitor.Library.Applications;
using Lorronix.Monitor.Library.Communication;
using Lorronix.Monitor.Library.Discover;
using Microsoft.Extensions.Options;

namespace Lorronix.Monitor.Tests;

/// <summary>
/// One test per job of the Monitor library and its networking server, against the control-server stand-in.
/// </summary>
public class MonitorTests
{
    [Fact]
    public async Task Discovery_FindsTheServerOverSsdp_AndWarnsEveryServerThatEnablesTheEquipment()
    {
        // With discover set, the Monitor searches for the server. A second server of the same
        // device type gives discovery two candidates, and each must learn of the other.
        await using var setup = await MonitorSetup.Start(discover: true);
        var second = await setup.StartServer(setup.DeviceType);
        try
        {
            var (host, port) = await setup.Get<IAutoDiscover>().SearchServer(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);

            Assert.Equal("127.0.0.1", host);
            // Either server may answer the search first, so the test only checks that the port
            // belongs to one of the two.
            Assert.Contains(port, new[] { setup.ServerUri.Port, new Uri(second.Urls.First()).Port });
            foreach (var server in new[] { setup.Server, second })
            {
                // Each server must have been sent exactly one EquipmentMultipleServerEnabled
                // message, and its Servers array must list both servers.
                var servers = setup.Sent("EquipmentMultipleServerEnabled", server).Single().GetProperty("Servers");
                Assert.Equal(2, servers.GetArrayLength());
            }
        }
        finally
        {
            // The second server is not covered by the setup's await using, so it is disposed here.
            await second.DisposeAsync();
        }
    }

    [Fact]
    public async Task EquipmentCheck_AuthenticatesAndWaitsUntilTheServerEnablesTheEquipment()
    {
        // The equipment starts disabled so the check has to wait; OnScanWait counts its waiting
        // rounds.
        await using var setup = await MonitorSetup.Start(equipmentEnabled: false);
        var handler = setup.Get<IEquipmentCommunicationHandler>();
        var waits = 0;
        handler.OnScanWait += (_, _) => waits++;

        var check = handler.CheckEquipmentStatus("127.0.0.1", setup.ServerUri.Port, CancellationToken.None);
        // Once a wait has happened, the check is still pending. Enabling this machine in the
        // server configuration is what lets it finish.
        await MonitorSetup.Until(() => waits > 0);
        Assert.False(check.IsCompleted);
        setup.Server.Configuration[$"ControlServer:Equipments:{setup.MachineName}"] = "true";

        await check.WaitAsync(TimeSpan.FromSeconds(20));
        // The token the handler stored in CommunicationContext must be one the server issued,
        // which shows the check authenticated.
        Assert.Contains(setup.Get<IOptions<CommunicationContext>>().Value.Token, setup.State.Tokens.Keys);
    }

    [Fact]
    public async Task Hub_ConnectsToTheCommandLineHost_ReportsLoadedAndBattery_AndReconnectsAfterADrop()
    {
        await using var setup = await MonitorSetup.Start();
        var communication = setup.Get<ICommunicationService>();

        Assert.True(await communication.Start(CancellationToken.None));
        // Starting the hub reports the Monitor as Loaded once and a battery level of 77, and it
        // creates the four data folders under the root.
        await MonitorSetup.Until(() => setup.Sent("BatteryUpdate").Length > 0);
        Assert.Equal(1, setup.Statuses("Monitor", "Loaded"));
        Assert.Equal(77, setup.Sent("BatteryUpdate")[0].GetProperty("Level").GetInt32());
        Assert.All(new[] { "user", "data", "logs", "files" }, folder => Assert.True(Directory.Exists(Path.Combine(setup.Root, folder))));

        // After a dropped connection, the Monitor reconnects by itself and reports Loaded a second
        // time.
        await setup.Drop();
        await MonitorSetup.Until(() => setup.Statuses("Monitor", "Loaded") == 2);
        Assert.True(communication.Connected);

        // Stopped while it waits to reconnect, it stays stopped.
        await setup.Drop();
        await MonitorSetup.Until(() => !communication.Connected);
        await communication.Stop(CancellationToken.None);
        // The delay gives a reconnect attempt time to happen, so the assert below shows that none
        // did after Stop.
        await Task.Delay(3000);
        Assert.Equal((2, false), (setup.Statuses("Monitor", "Loaded"), communication.Connected));
    }

    [Fact]
    public async Task LaunchUnity_DownloadsOnceAndStartsIt_KillAndCloseStopIt_AndItsExitIsReported()
    {
        await using var setup = await MonitorSetup.Start();
        // The application goes into the server's applications folder with a metadata file that
        // names UnityStandIn as its entry point, and a native plugin goes into the server's native
        // folder.
        var application = Directory.CreateDirectory(Path.Combine(setup.Root, "server/applications/unity1")).FullName;
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "UnityStandIn*"))
        {
            File.Copy(file, Path.Combine(application, Path.GetFileName(file)));
        }

        File.WriteAllText(Path.Combine(application, "metadata.json"),
            """{"Identifier":"unity1","Name":"Unity","EntryPoint":"UnityStandIn","LorronixVersion":"1.0.0"}""");
        Directory.CreateDirectory(Path.Combine(setup.Root, "server/native"));
        File.WriteAllText(Path.Combine(setup.Root, "server/native/plugin.so"), "native");
        var downloads = 0;
        // Downloads are counted across both launches; the final assert expects one, so the second
        // launch reuses the first download.
        setup.Get<IApplicationDownloader>().OnDownloadCompleted += (_, _) => downloads++;
        var processes = setup.Get<IProcessService>();
        var nativeAssemblies = setup.Get<IScenesNativeAssembliesResolver>();
        Assert.True(await setup.Get<ICommunicationService>().Start(CancellationToken.None));
        var launch = new { Name = "Unity", Parameters = new { ApplicationId = "unity1", Invisible = false, Locale = "en", KeycloakRefreshToken = "r" } };

        await setup.Command("LaunchProcess", launch);
        // QueryConnections counts how often a launched process connected to the server's query
        // endpoint, so reaching 1 marks the launch as running.
        await MonitorSetup.Until(() => setup.State.QueryConnections == 1);
        Assert.Equal(1, setup.Statuses("Unity", "Loading"));
        // While the application runs, the native plugin sits in the resolver's current directory;
        // after the kill, that path is null.
        Assert.True(File.Exists(Path.Combine(nativeAssemblies.CurrentDirectoryPath, "plugin.so")));

        await setup.Command("KillProcess", new { Name = "Unity" });
        // After one kill, Closed has been counted twice but Closing only once; the CloseProcess
        // below then brings Closed to three.
        await MonitorSetup.Until(() => setup.Statuses("Unity", "Closed") == 2);
        Assert.Equal(1, setup.Statuses("Unity", "Closing"));
        Assert.Null(nativeAssemblies.CurrentDirectoryPath);

        await setup.Command("LaunchProcess", launch);
        await MonitorSetup.Until(() => setup.State.QueryConnections == 2);
        await setup.Command("CloseProcess", new { Name = "Unity" });
        await MonitorSetup.Until(() => setup.Statuses("Unity", "Closed") == 3);
        Assert.False(processes.ProcessExistsByName("Unity"));
        Assert.Equal(1, downloads);
    }

    [Fact]
    public async Task NetworkingServer_StartsOnTheCommandsPort_ServesAClient_AndStopsOnClose()
    {
        await using var setup = await MonitorSetup.Start();
        Assert.True(await setup.Get<ICommunicationService>().Start(CancellationToken.None));
        // The same free port is used in both rounds, so the second start also shows that closing
        // released the port.
        var port = MonitorSetup.FreePort();

        // Two rounds check that the server can start again after CloseProcess, with each status
        // count growing by one per round.
        for (var round = 1; round <= 2; round++)
        {
            await setup.Command("LaunchProcess", new { Name = "NetworkingServer", Parameters = new { NetworkingPort = port } });
            await MonitorSetup.Until(() => setup.Statuses("NetworkingServer", "Loaded") == round);
            Assert.True(await NetworkingClient.ConnectsAndGetsReady(port));

            await setup.Command("CloseProcess", new { Name = "NetworkingServer" });
            await MonitorSetup.Until(() => setup.Statuses("NetworkingServer", "Closed") == round);
        }

        Assert.Equal(0, setup.Statuses("NetworkingServer", "Error"));
    }

    [Fact]
    public async Task RestartShutdownAndCloseMonitor_RunTheSystemCommandThenExit()
    {
        var bin = Directory.CreateTempSubdirectory("bin-").FullName;
        var shutdown = Path.Combine(bin, "shutdown");
        // The script appends its arguments to shutdown.log next to itself, so the commands can be
        // checked without acting on the system.
        File.WriteAllText(shutdown, "#!/bin/sh\necho \"$@\" >> \"$0.log\"\n");
        File.SetUnixFileMode(shutdown, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        // PATH is changed for the whole test process, so this script is found before any other
        // command of the same name.
        Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        await using var setup = await MonitorSetup.Start();
        var communication = setup.Get<ICommunicationService>();
        Assert.True(await communication.Start(CancellationToken.None));

        await setup.Command("Restart", new { });
        await MonitorSetup.Until(() => setup.Exits == 1);
        await setup.Command("Shutdown", new { });
        await MonitorSetup.Until(() => setup.Exits == 2);
        // Restart and Shutdown each end in an exit; the log shows /r for restart and /s for
        // shutdown, each with a five-second delay.
        Assert.Equal(["/r /t 5", "/s /t 5"], File.ReadAllLines(shutdown + ".log"));

        // Closing the Monitor itself is the third exit; it also closes the networking server and
        // leaves the hub disconnected.
        await setup.Command("CloseProcess", new { Name = "Monitor" });
        await MonitorSetup.Until(() => setup.Exits == 3);
        await MonitorSetup.Until(() => setup.Statuses("NetworkingServer", "Closed") == 1);
        Assert.False(communication.Connected);
    }

    [Fact]
    public async Task UpdateCheck_ReadsTheConnectedServersAppcast()
    {
        await using var setup = await MonitorSetup.Start();
        // The appcast offers version 999.0 so that it is newer than the running Monitor.
        File.WriteAllText(Path.Combine(setup.Root, "server/updates/appcast.xml"), """
            <rss xmlns:sparkle="http://www.andymatuschak.org/xml-namespaces/sparkle"><channel><item><title>Monitor</title>
            <enclosure url="Monitor-999.0.exe" sparkle:version="999.0" length="10" sparkle:edSignature="x" /></item></channel></rss>
            """);
        Assert.True(await setup.Get<ICommunicationService>().Start(CancellationToken.None));
        var updates = setup.Get<IApplicationUpdateService>();
        bool? found = null;
        var errors = 0;
        updates.OnApplicationUpdatesChecked += (_, e) => found = e.HasToUpdate;
        updates.OnApplicationDownloadError += (_, _) => errors++;

        // CheckUpdates returns false even though the event reports HasToUpdate, and exactly one
        // download error is raised during the check.
        Assert.False(await updates.CheckUpdates(CancellationToken.None));
        Assert.True(found);
        Assert.Equal(1, errors);
    }
}
