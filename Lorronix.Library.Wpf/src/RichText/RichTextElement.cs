/*
 * Base for text spans located by StartPoint and EndPoint offsets; each span can become a WPF
 * Inline.
 */
using System.Windows.Documents;

namespace Lorronix.Library.Wpf.RichText;

public abstract class RichTextElement(int startPoint, int endPoint)
{
    public int StartPoint { get; } = startPoint;
    public int EndPoint { get; } = endPoint;

    public abstract Inline ToInline();
}
