/*
 * Message that carries new text for the busy dialog; its receiver replaces the dialog's Text with
 * it.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Library.Wpf.Messages;

[ExcludeFromCodeCoverage]
public class BusyTextUpdatedMessage(string text)
{
    public string Text { get; } = text;
}
