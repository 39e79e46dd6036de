/*
 * Published by the browser view when a page asks for a new window, carrying that window's target
 * URI.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf.WebView;

[ExcludeFromCodeCoverage]
public class BrowserLinkRequestedMessage
{
    public Uri Uri { get; }

    public BrowserLinkRequestedMessage(Uri uri) =>
        this.Uri = uri;
}
