/*
 * Sent synchronously before each browser navigation; a recipient replying true cancels it, while
 * no reply or false lets it proceed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Lorronix.Applications.Wpf.WebView;

[ExcludeFromCodeCoverage]
public class BrowserNavigationStartingMessage : RequestMessage<bool>
{
    public Uri Uri { get; }

    public BrowserNavigationStartingMessage(Uri uri) =>
        this.Uri = uri;
}
