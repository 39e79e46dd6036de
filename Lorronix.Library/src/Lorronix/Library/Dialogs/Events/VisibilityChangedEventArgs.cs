namespace Lorronix.Library.Dialogs.Events;

public class VisibilityChangedEventArgs(bool isVisible) : EventArgs
{
    public bool IsVisible { get; } = isVisible;
}
