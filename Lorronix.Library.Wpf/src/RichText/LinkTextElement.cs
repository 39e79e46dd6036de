/*
 * A link span that becomes a WPF Hyperlink; clicking it opens the URI through the IBrowserLauncher
 * resolved from the Prism container.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;

using Prism.Ioc;

using Lorronix.Library.Browser;

namespace Lorronix.Library.Wpf.RichText;

public class LinkTextElement(string link, string label, int startPoint, int endPoint) : RichTextElement(startPoint, endPoint)
{
    public string Link { get; } = link;
    public string Label { get; } = label;

    public override Inline ToInline()
    {
        // new Uri requires an absolute URI; a relative or malformed Link throws UriFormatException
        // here.
        var link = new Hyperlink { NavigateUri = new Uri(Link) };
        link.RequestNavigate += OnRequestNavigate;
        link.Inlines.Add(Label);
        return link;
    }

    internal static void OnRequestNavigate(object sender, RequestNavigateEventArgs e) => ContainerLocator.Container.Resolve<IBrowserLauncher>().Open(e.Uri);
}
