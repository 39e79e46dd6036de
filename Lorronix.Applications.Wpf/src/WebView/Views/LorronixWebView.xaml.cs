/*
 * Hosts a WebView2 browser in a WPF control and connects it to the rest of the application through
 * the messenger. Setting Uri first builds one CoreWebView2 environment per control (proxy,
 * insecure origins, single sign-on, a per-instance user data folder) and then navigates. When core
 * initialization succeeds, Initialize clears cookies, locks down browser features and hooks events
 * that publish navigation, new-window and web-request messages. Incoming cookie messages pass
 * through the same EnsureWebView path, so they also work before any Uri is set. The constructor
 * hands the inner WebView to WebViewHostedService, which cleans it up at shutdown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Options;
using Microsoft.Web.WebView2.Core;
using Prism.Ioc;
using Lorronix.Applications.Application;
using Lorronix.Library.Core.Communication;
using Lorronix.Library.Core.Proxy;
using Lorronix.Library.Core.Utilities;

namespace Lorronix.Applications.Wpf.WebView.Views;

[ExcludeFromCodeCoverage]
public partial class LorronixWebView : IRecipient<BrowserGetCookiesMessage>, IRecipient<BrowserDeleteCookiesMessage>,
    IRecipient<BrowserRunScriptMessage>
{
    public static readonly DependencyProperty DefaultBackgroundColorProperty =
        DependencyProperty.Register(nameof(DefaultBackgroundColor), typeof(Color), typeof(LorronixWebView));
    /// <summary>
    /// Changing Uri runs UriChanged, which makes sure the browser exists before navigating.
    /// </summary>
    public static readonly DependencyProperty UriProperty =
        DependencyProperty.Register(nameof(Uri), typeof(Uri), typeof(LorronixWebView), new PropertyMetadata(null, UriChanged));

    /// <summary>
    /// Cached once creation finishes, so later EnsureWebView calls skip awaiting the task.
    /// </summary>
    private CoreWebView2Environment? _coreWebView2Environment;

    /// <summary>
    /// Holds the first creation task, so callers arriving while it runs await the same
    /// GetEnvironment call instead of each building an environment.
    /// </summary>
    private Task<CoreWebView2Environment>? _coreWebView2EnvironmentTask;

    private readonly IContainerProvider _containerProvider;

    public LorronixWebView()
    {
        InitializeComponent();

        // The parameterless constructor receives no injected services, so they come from the
        // static Prism container locator; the handlers below resolve services from it on every
        // call.
        this._containerProvider = ContainerLocator.Container;
        // RegisterAll subscribes this instance to each IRecipient interface it implements: get
        // cookies, delete cookies and run script.
        this._containerProvider.Resolve<IMessenger>().RegisterAll(this);
        // The hosted service disposes this WebView and deletes its user data folder when the host
        // stops.
        this._containerProvider.Resolve<WebViewHostedService>().Register(this.WebView);
    }

    public Color DefaultBackgroundColor
    {
        get => (Color)GetValue(DefaultBackgroundColorProperty);
        set => SetValue(DefaultBackgroundColorProperty, value);
    }

    public Uri Uri
    {
        get => (Uri)GetValue(UriProperty);
        set => SetValue(UriProperty, value);
    }

    /// <summary>
    /// The browser is set up with its own environment before the first navigation.
    /// </summary>
    private static async void UriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The callback must return void, so it is async void; the Source is assigned only after
        // EnsureWebView completes.
        var view = (LorronixWebView)d;
        await view.EnsureWebView();
        // Navigating only after the environment exists means the first page load already uses the
        // custom proxy and data folder.
        view.WebView.Source = (Uri?)e.NewValue;
    }

    private void CoreWebView2InitializationCompleted(object? sender, CoreWebView2InitializationCompletedEventArgs e)
    {
        // After a failed initialization no events are hooked and no settings are changed.
        if (!e.IsSuccess)
        {
            return;
        }

        Initialize();
    }

    private void Initialize()
    {
        // Each initialized core starts with an empty cookie store, whatever the user data folder
        // still holds.
        this.WebView.CoreWebView2.CookieManager.DeleteAllCookies();

        // Browser shortcuts, context menus, developer tools and password saving are all turned
        // off.
        this.WebView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
        this.WebView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
        this.WebView.CoreWebView2.Settings.AreDevToolsEnabled = false;
        this.WebView.CoreWebView2.Settings.IsPasswordAutosaveEnabled = false;
        // WebResourceRequested fires only for URIs matching a filter; "*" with All sends every
        // request of every resource type to it.
        this.WebView.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);

        this.WebView.CoreWebView2.BasicAuthenticationRequested += BasicAuthenticationRequested;
        this.WebView.CoreWebView2.NavigationStarting += NavigationStarting;
        this.WebView.CoreWebView2.NavigationCompleted += NavigationCompleted;
        this.WebView.CoreWebView2.NewWindowRequested += NewWindowRequested;
        this.WebView.CoreWebView2.DownloadStarting += DownloadStarting;
        this.WebView.CoreWebView2.WebResourceRequested += WebResourceRequested;
    }

    private void BasicAuthenticationRequested(object? sender, CoreWebView2BasicAuthenticationRequestedEventArgs e)
    {
        var communicationOptions = this._containerProvider.Resolve<IOptions<CommunicationConfiguration>>();

        var uri = new Uri(e.Uri);
        // Credentials go only to the configured proxy host; with no proxy or proxy URI, Equals
        // compares against null and returns false, leaving the challenge to default handling.
        if (!uri.Host.Equals(communicationOptions.Value.Proxy?.Uri?.Host, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // Both user name and password must be non-empty; otherwise the response is left unchanged.
        if (!string.IsNullOrEmpty(communicationOptions.Value.Proxy.Credentials?.UserName)
            && !string.IsNullOrEmpty(communicationOptions.Value.Proxy.Credentials.Password))
        {
            e.Response.UserName = communicationOptions.Value.Proxy.Credentials.UserName;
            e.Response.Password = communicationOptions.Value.Proxy.Credentials.Password;
        }
    }

    private void NavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
    {
        var messenger = this._containerProvider.Resolve<IMessenger>();
        // Send runs recipients synchronously, so any reply exists by the next line.
        var message = new BrowserNavigationStartingMessage(new Uri(e.Uri));
        messenger.Send(message);
        // HasReceivedResponse is checked first because RequestMessage throws when Response is read
        // without a reply.
        e.Cancel = message.HasReceivedResponse && message.Response;
    }

    private void NavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        // The completion event arguments carry no URI, so the core's current Source is read; this
        // is sent even when IsSuccess is false.
        this._containerProvider.Resolve<IMessenger>().Send(new BrowserNavigationCompletedMessage(new Uri(this.WebView.CoreWebView2.Source)));
    }

    private void NewWindowRequested(object? sender, CoreWebView2NewWindowRequestedEventArgs e)
    {
        // Marking the request handled stops WebView2 from opening its own popup; recipients decide
        // what to do with the link.
        e.Handled = true;
        this._containerProvider.Resolve<IMessenger>().Send(new BrowserLinkRequestedMessage(new Uri(e.Uri)));
    }

    private static void DownloadStarting(object? sender, CoreWebView2DownloadStartingEventArgs e)
    {
        // Every download is cancelled.
        e.Cancel = true;
    }

    private void WebResourceRequested(object? sender, CoreWebView2WebResourceRequestedEventArgs e)
    {
        var cultureInfoProvider = this._containerProvider.Resolve<ICultureInfoProvider>();
        // Overrides Accept-Language on every request with the application's UI culture name, for
        // example de-DE.
        e.Request.Headers.SetHeader("Accept-Language", cultureInfoProvider.CurrentUICulture.Name);

        // Recipients run synchronously inside this handler, before it returns.
        this._containerProvider.Resolve<IMessenger>()
            .Send(new BrowserWebResourceRequestedMessage(new Uri(e.Request.Uri), e.Request.Method, e.Request.Content));
    }

    /// <summary>
    /// The pending task is given as the reply before the first await, so the reply is in place
    /// before Send returns; the dictionary is filled once the browser is ready.
    /// </summary>
    public async void Receive(BrowserGetCookiesMessage message)
    {
        var tcs = new TaskCompletionSource<IDictionary<string, string>>();
        message.Reply(tcs.Task);

        // Builds the environment and core here if no Uri has been set yet.
        await EnsureWebView();

        var cookies = await this.WebView.CoreWebView2.CookieManager.GetCookiesAsync(message.Uri?.OriginalString);

        // Cookies sharing a name with different path or domain keep the first value returned.
        tcs.SetResult(cookies.GroupBy(c => c.Name, StringComparer.Ordinal).ToDictionary(g => g.Key, g => g.First().Value, StringComparer.Ordinal));
    }

    /// <summary>
    /// Replies only if no other recipient has already done so, because Reply throws on a second
    /// response; deletion still runs either way.
    /// </summary>
    public async void Receive(BrowserDeleteCookiesMessage message)
    {
        var tcs = new TaskCompletionSource<bool>();

        if (!message.HasReceivedResponse)
        {
            message.Reply(tcs.Task);
        }

        await EnsureWebView();

        var cookies = await this.WebView.CoreWebView2.CookieManager.GetCookiesAsync(null);

        if (!(message.CookieFilter is null))
        {
            // The filter gets domain then path; the matches are copied to an array before any
            // DeleteCookie call, so deletions do not change the sequence being enumerated.
            foreach (var cookie in cookies.Where(c => message.CookieFilter(c.Domain, c.Path)).ToArray())
            {
                this.WebView.CoreWebView2.CookieManager.DeleteCookie(cookie);
            }
        }
        else
        {
            this.WebView.CoreWebView2.CookieManager.DeleteAllCookies();
        }
        // Completes with true once deletion is done; this handler has no false result.
        tcs.SetResult(true);
    }

    /// <summary>
    /// The script's return value is dropped; unlike the cookie handlers, this one does not call
    /// EnsureWebView first.
    /// </summary>
    public async void Receive(BrowserRunScriptMessage message) =>
        await this.WebView.ExecuteScriptAsync(message.Script);

    private async Task EnsureWebView()
    {
        // Caches at two levels, the finished environment or else the shared creation task, so
        // GetEnvironment runs at most once per control.
        this._coreWebView2Environment ??= await (this._coreWebView2EnvironmentTask ??= GetEnvironment());

        // Runs on every call, so CoreWebView2 is set whenever this method completes.
        await this.WebView.EnsureCoreWebView2Async(this._coreWebView2Environment);
    }

    private async Task<CoreWebView2Environment> GetEnvironment()
    {
        var webProxyService = this._containerProvider.Resolve<IWebProxyService>();
        var browserOptions = this._containerProvider.Resolve<IOptions<BrowserOptions>>().Value;

        var coreWebView2EnvironmentOptions = new CoreWebView2EnvironmentOptions
        {
            AllowSingleSignOnUsingOSPrimaryAccount = browserOptions.AllowSingleSignOnUsingOSPrimaryAccount,
        };

        // Keyed by switch name, so each switch appears at most once; Add throws on a duplicate.
        var additionalBrowserArguments = new Dictionary<string, string>(StringComparer.Ordinal);

        if (browserOptions.AllowedInsecureOrigins.Count > 0)
        {
            // To be able to access .local domains and self-signed certificates
            additionalBrowserArguments.Add("--unsafely-treat-insecure-origin-as-secure", string.Join(',', browserOptions.AllowedInsecureOrigins));
        }

        var customProxy = webProxyService.GetCustomProxy();
        if (!(customProxy is null))
        {
            additionalBrowserArguments.Add("--proxy-server", customProxy.Address!.OriginalString.TrimEnd('/'));

            if (customProxy.BypassList.Length > 0)
            {
                // Bypass entries are joined with semicolons, so ["*.local", "localhost"] gives
                // *.local;localhost.
                additionalBrowserArguments.Add("--proxy-bypass-list", string.Join(';', customProxy.BypassList));
            }
        }

        if (additionalBrowserArguments.Count > 0)
        {
            coreWebView2EnvironmentOptions.AdditionalBrowserArguments =
                string.Join(' ', additionalBrowserArguments.Select(a => a.Key + '=' + a.Value).ToArray());
        }

        var userDataFolder = GetUserDataFolder();

        // A null browser folder makes WebView2 use the installed runtime.
        return await CoreWebView2Environment.CreateAsync(null, userDataFolder, coreWebView2EnvironmentOptions);
    }

    private string GetUserDataFolder()
    {
        var fileSystem = this._containerProvider.Resolve<System.IO.Abstractions.IFileSystem>();
        var options = this._containerProvider.Resolve<IOptions<BaseApplicationOptions>>();

        var webview2CacheFolderName = "WebView2_Cache";
        // Counts running processes with this executable's name, this one included, so a single
        // instance sees 1.
        var numberOfApplicationInstances = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length;
        // In case of multiple instances - a new folder has to be created to avoid conflict
        if (numberOfApplicationInstances > 1)
        {
            // D2 pads the count to two digits: a second instance uses WebView2_Cache_02 and a
            // third uses WebView2_Cache_03.
            webview2CacheFolderName = string.Create(CultureInfo.InvariantCulture, $"{webview2CacheFolderName}_{numberOfApplicationInstances:D2}");
        }

        // WebViewHostedService deletes this folder for each registered view at shutdown.
        return fileSystem.Path.Combine(options.Value.ApplicationDataPath, webview2CacheFolderName);
    }
}
