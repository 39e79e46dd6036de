/*
 * Asks the browser view for its cookies as a name-to-value dictionary, answered asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Lorronix.Applications.Wpf.WebView;

[ExcludeFromCodeCoverage]
public class BrowserGetCookiesMessage : AsyncRequestMessage<IDictionary<string, string>>
{
    /// <summary>
    /// Null is passed on to WebView2, which then returns cookies for every URI.
    /// </summary>
    public Uri Uri { get; }
    public BrowserGetCookiesMessage(Uri uri = null)
    {
        this.Uri = uri;
    }
}
