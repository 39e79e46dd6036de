// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served): an event trigger running its actions, and the action that executes a command.
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors;

public abstract class TriggerAction : Freezable, IAttachedObject
{
    public DependencyObject? AssociatedObject { get; private set; }

    public void Attach(DependencyObject dependencyObject) => AssociatedObject = dependencyObject;

    public void Detach() => AssociatedObject = null;

    protected internal abstract void Invoke(object? parameter);

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

[ContentProperty(nameof(Actions))]
public abstract class TriggerBase : Freezable, IAttachedObject
{
    private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
        nameof(Actions), typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

    protected TriggerBase() => SetValue(ActionsPropertyKey, new TriggerActionCollection());

    public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsPropertyKey.DependencyProperty);

    public DependencyObject? AssociatedObject { get; private set; }

    public void Attach(DependencyObject dependencyObject)
    {
        AssociatedObject = dependencyObject;
        Actions.Attach(dependencyObject);
        OnAttached();
    }

    public void Detach()
    {
        OnDetaching();
        Actions.Detach();
        AssociatedObject = null;
    }

    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }

    protected void InvokeActions(object? parameter)
    {
        foreach (var action in Actions)
        {
            // Every action is invoked here; the library's TriggerAction has an IsEnabled property
            // and skips a disabled action, which this stub lacks.
            action.Invoke(parameter);
        }
    }

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

/// <summary>Runs its actions with the event's arguments each time the named event of the element is raised.</summary>
public class EventTrigger : TriggerBase
{
    private static readonly MethodInfo HandlerMethod = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!;
    private EventInfo? _event;
    private Delegate? _handler;

    public string EventName { get; set; } = "Loaded";

    protected override void OnAttached()
    {
        _event = AssociatedObject!.GetType().GetEvent(EventName)
            ?? throw new ArgumentException($"{AssociatedObject.GetType().Name} has no event '{EventName}'.");
        _handler = Delegate.CreateDelegate(_event.EventHandlerType!, this, HandlerMethod);
        _event.AddEventHandler(AssociatedObject, _handler);
    }

    protected override void OnDetaching() => _event?.RemoveEventHandler(AssociatedObject, _handler);

    private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
}

/// <summary>Executes Command with CommandParameter, or with the event's arguments when PassEventArgsToCommand is set.</summary>
public sealed class InvokeCommandAction : TriggerAction
{
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
        nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
        nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public bool PassEventArgsToCommand { get; set; }

    protected internal override void Invoke(object? parameter)
    {
        // CommandParameter wins, else the raw event arguments when PassEventArgsToCommand is set;
        // the library can also convert the arguments or pick a path into them through
        // EventArgsConverter and EventArgsParameterPath, which this stub lacks.
        var commandParameter = CommandParameter ?? (PassEventArgsToCommand ? parameter : null);
        if (Command?.CanExecute(commandParameter) == true)
        {
            Command.Execute(commandParameter);
        }
    }
}
