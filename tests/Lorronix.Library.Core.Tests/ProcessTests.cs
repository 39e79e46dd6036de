/*
 * Runs real child processes through IProcessService using /bin/sh and /bin/sleep, so these tests
 * need a Unix-like system. Each process is launched under a name that the service tracks until it
 * exits. NextExit subscribes to OnProcessExited before launch so that a quick exit isn't missed,
 * and it caps the wait at 20 seconds.
 */
using System.ComponentModel;
using System.IO.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Lorronix.Library.Processes;
using Lorronix.Library.Processes.Events;
using Xunit;

namespace Lorronix.Library.Core.Tests;

public class ProcessTests
{
    private static IProcessService CreateProcessService()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IFileSystem, FileSystem>();
        services.AddProcessIntegration();
        return services.BuildServiceProvider().GetRequiredService<IProcessService>();
    }

    private static Task<ProcessExitedEventArgs> NextExit(IProcessService processService)
    {
        TaskCompletionSource<ProcessExitedEventArgs> exited = new(TaskCreationOptions.RunContinuationsAsynchronously);
        processService.OnProcessExited += (_, e) => exited.TrySetResult(e);
        return exited.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task LaunchProcess_WithArgumentsAndEnvironment_ReportsExitCodeUnderItsName()
    {
        var processService = CreateProcessService();
        var exit = NextExit(processService);

        // sh expands $LX_EXIT_CODE, so exit code 3 shows that the dictionary entry reached the
        // child's environment.
        Assert.True(processService.LaunchProcess("Unity", "/bin/sh", "-c \"exit $LX_EXIT_CODE\"",
            new Dictionary<string, string> { ["LX_EXIT_CODE"] = "3" }, true));

        var exited = await exit;
        Assert.Equal(("Unity", 3), (exited.Name, exited.ExitCode));
        // Once the exit is reported, the name is no longer tracked.
        Assert.False(processService.ProcessExistsByName("Unity"));
    }

    [Fact]
    public async Task LaunchedName_IsUniqueUntilTheProcessIsKilled()
    {
        var processService = CreateProcessService();
        var exit = NextExit(processService);
        Assert.True(processService.LaunchProcess("Server", "/bin/sleep", "30", false));

        // A second launch under a live name returns false instead of starting another process.
        Assert.False(processService.LaunchProcess("Server", "/bin/sleep", "30", false));
        Assert.True(processService.ProcessExistsByName("Server"));
        Assert.True(processService.KillProcess("Server"));
        Assert.Equal("Server", (await exit).Name);
        // After the kill, the name is free, so both kill and close report false.
        Assert.False(processService.KillProcess("Server"));
        Assert.False(processService.CloseProcess("Server"));
    }

    [Fact]
    public void LaunchFailure_Throws_AndFreesTheName()
    {
        var processService = CreateProcessService();
        // Starting a program that doesn't exist throws Win32Exception, and the name it was
        // launched under isn't left registered.
        Assert.Throws<Win32Exception>(() => processService.LaunchProcess("Missing", "/nonexistent/program", string.Empty, false));
        Assert.False(processService.ProcessExistsByName("Missing"));
    }
}
