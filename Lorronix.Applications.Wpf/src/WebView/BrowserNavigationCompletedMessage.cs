/*
 * Published by the browser view after each navigation ends, successful or not, carrying the
 * browser's current source URI.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf.WebView;

[ExcludeFromCodeCoverage]
public class BrowserNavigationCompletedMessage
{
    public Uri Uri { get; }

    public BrowserNavigationCompletedMessage(Uri uri)
    {
        this.Uri = uri;
    }
}
