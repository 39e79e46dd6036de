// Stand-in for Prism.Wpf (not served): the dialog contracts between the dialog service and dialog view models.
using Prism.Common;

namespace Prism.Services.Dialogs;

/// <summary>
/// Prism's ButtonResult also has Abort (3), Retry (4) and Ignore (5), which are absent here.
/// </summary>
public enum ButtonResult
{
    None = 0,
    OK = 1,
    Cancel = 2,
    Yes = 6,
    No = 7,
}

public interface IDialogParameters
{
    bool ContainsKey(string key);

    T GetValue<T>(string key);
}

public class DialogParameters : ParametersBase, IDialogParameters
{
}

public interface IDialogResult
{
    ButtonResult Result { get; }

    IDialogParameters Parameters { get; }
}

public class DialogResult(ButtonResult result, IDialogParameters? parameters = null) : IDialogResult
{
    public ButtonResult Result { get; } = result;

    public IDialogParameters Parameters { get; } = parameters ?? new DialogParameters();
}

public interface IDialogAware
{
    string Title { get; }

    event Action<IDialogResult> RequestClose;

    bool CanCloseDialog();

    void OnDialogClosed();

    void OnDialogOpened(IDialogParameters parameters);
}

public interface IDialogService
{
    void Show(string name, IDialogParameters? parameters, Action<IDialogResult>? callback);

    void ShowDialog(string name, IDialogParameters? parameters, Action<IDialogResult>? callback);
}

public static class DialogServiceExtensions
{
    public static void Show(this IDialogService dialogService, string name) => dialogService.Show(name, null, null);

    public static void Show(this IDialogService dialogService, string name, Action<IDialogResult>? callback) =>
        dialogService.Show(name, null, callback);
}
