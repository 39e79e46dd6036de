// Plain stand-in for Microsoft.AspNetCore.Components.WebView.Wpf (not served): no Blazor renderer is hosted; the control raises
// BlazorWebViewInitialized once it is loaded, and AddWpfBlazorWebView registers nothing.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.AspNetCore.Components.WebView
{
    public class BlazorWebViewInitializedEventArgs : EventArgs
    {
    }
}

namespace Microsoft.AspNetCore.Components.WebView.Wpf
{
    public class BlazorWebView : Control
    {
        public BlazorWebView() => Loaded += (_, _) => BlazorWebViewInitialized?.Invoke(this, new BlazorWebViewInitializedEventArgs());

        public event EventHandler<BlazorWebViewInitializedEventArgs>? BlazorWebViewInitialized;
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        public static IServiceCollection AddWpfBlazorWebView(this IServiceCollection services) => services;
    }
}
