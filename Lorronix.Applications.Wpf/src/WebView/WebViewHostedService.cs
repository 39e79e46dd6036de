/*
 * Keeps every WebView2 that browser views register and, when the host stops, disposes each one on
 * the UI dispatcher, waits for its browser process to exit, then deletes its user data folder.
 * Views are never removed from the list, so it grows until shutdown. StartAsync does nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Web.WebView2.Wpf;
using Lorronix.Applications.Application;
using Lorronix.Library.Processes;

namespace Lorronix.Applications.Wpf.WebView;

internal sealed class WebViewHostedService : IHostedService
{
    private readonly IApplicationDispatcherService _applicationDispatcherService;
    private readonly IFileSystem _fileSystem;
    private readonly ILogger<WebViewHostedService> _logger;
    private readonly ProcessOptions _processOptions;
    private readonly List<IWebView2> _webViews = new();

    public WebViewHostedService(IApplicationDispatcherService applicationDispatcherService, IFileSystem fileSystem,
        ILogger<WebViewHostedService> logger, IOptions<ProcessOptions> processOptionsAccessor)
    {
        this._applicationDispatcherService = applicationDispatcherService;
        this._fileSystem = fileSystem;
        this._logger = logger;
        this._processOptions = processOptionsAccessor.Value;
    }

    public void Register(IWebView2 webView)
    {
        this._webViews.Add(webView);
    }

    public Task StartAsync(CancellationToken cancellationToken) =>
        Task.CompletedTask;

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        try
        {
            foreach (var webView in this._webViews)
            {
                // Views are disposed one after another through the dispatcher; a cancellation ends
                // the loop and leaves the remaining views undisposed.
                await this._applicationDispatcherService.DispatchAsync(async () => await DisposeWebView(webView), cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            // Expected on cancellation
        }
    }

    [ExcludeFromCodeCoverage]
    private async Task DisposeWebView(IWebView2 webView)
    {
        // A view whose core was never created has no browser process or data folder to clean up.
        if (webView.CoreWebView2 == null)
        {
            return;
        }

        // The folder path and process id are read before Dispose, while the core can still be
        // queried.
        string webViewUserDataFolder = webView.CoreWebView2.Environment.UserDataFolder;
        var process = Process.GetProcessById(Convert.ToInt32(webView.CoreWebView2.BrowserProcessId));
        webView.Dispose();

        // CloseWait counts seconds, so a value of 5 allows 5000 ms for the browser process to
        // exit.
        using var cts = new CancellationTokenSource(this._processOptions.CloseWait * 1000);
        try
        {
            await process.WaitForExitAsync(cts.Token);
        }
        catch (OperationCanceledException ex)
        {
            // A timeout is logged and cleanup continues with the folder deletion.
            this._logger.LogWarning(ex, "The WebView2 process takes too long to close");
        }

        try
        {
            // A deletion failure, for example files still held by the browser process, is logged
            // rather than thrown.
            if (this._fileSystem.Directory.Exists(webViewUserDataFolder))
            {
                this._fileSystem.Directory.Delete(webViewUserDataFolder, true);
            }
        }
        catch (Exception ex)
        {
            this._logger.LogWarning(ex, "The user data folder could not be deleted");
        }
    }
}
