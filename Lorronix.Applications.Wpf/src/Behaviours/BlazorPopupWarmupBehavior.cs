/*
 * Signals that a popup has warmed up once the BlazorWebView hosted as its child raises
 * BlazorWebViewInitialized. It fills in the base behavior's subscribe and unsubscribe hooks. When
 * the child is not a BlazorWebView, neither hook attaches anything.
 */
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Wpf;
using Lorronix.Library.Wpf.Behaviours;

namespace Lorronix.Applications.Wpf.Behaviours;

public class BlazorPopupWarmupBehavior : PopupWarmupBehavior
{
    protected override void SubscribeToChildLoadedEvent()
    {
        if (AssociatedObject.Child is BlazorWebView blazorWebView)
        {
            blazorWebView.BlazorWebViewInitialized += OnBlazorWebViewInitialized;
        }
    }

    protected override void UnsubscribeToChildLoadedEvent()
    {
        if (AssociatedObject.Child is BlazorWebView blazorWebView)
        {
            blazorWebView.BlazorWebViewInitialized -= OnBlazorWebViewInitialized;
        }
    }

    private void OnBlazorWebViewInitialized(object? sender, BlazorWebViewInitializedEventArgs e)
    {
        // Hands completion to the base behavior, which owns what warmup completion triggers.
        OnWarmupComplete();
    }
}
