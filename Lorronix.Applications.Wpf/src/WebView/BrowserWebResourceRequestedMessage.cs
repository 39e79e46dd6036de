/*
 * Published by the browser view for every web request it intercepts, after it has set the
 * Accept-Language header, carrying the request URI, method and body stream.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Lorronix.Applications.Wpf.WebView;

[ExcludeFromCodeCoverage]
public class BrowserWebResourceRequestedMessage
{
    public Uri RequestUri { get; }
    /// <summary>
    /// HTTP method as WebView2 reports it, such as GET or POST.
    /// </summary>
    public string RequestMethod { get; }
    public Stream RequestContent { get; }
    public BrowserWebResourceRequestedMessage(Uri requestUri, string requestMethod, Stream requestContent)
    {
        this.RequestUri = requestUri;
        this.RequestMethod = requestMethod;
        this.RequestContent = requestContent;
    }
}
