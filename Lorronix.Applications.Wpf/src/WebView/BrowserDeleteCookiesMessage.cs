/*
 * Request sent through the messenger asking the browser view to delete cookies, answered
 * asynchronously with true when done.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Lorronix.Applications.Wpf.WebView;

[ExcludeFromCodeCoverage]
public class BrowserDeleteCookiesMessage : AsyncRequestMessage<bool>
{
    /// <summary>
    /// Receives each cookie's domain then path; null makes the view delete every cookie.
    /// </summary>
    public Func<string, string, bool> CookieFilter { get; }

    public BrowserDeleteCookiesMessage(Func<string, string, bool> cookieFilter = null)
    {
        this.CookieFilter = cookieFilter;
    }
}
