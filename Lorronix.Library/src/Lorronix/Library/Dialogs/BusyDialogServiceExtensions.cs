namespace Lorronix.Library.Dialogs;

/// <summary>
/// The shorter forms of <see cref="IBusyDialogService.ShowBusyDialog(Func{Task}, string, int, CancellationToken)"/>:
/// no text means an empty text, and no minimum delay means none.
/// </summary>
public static class BusyDialogServiceExtensions
{
    public static void ShowBusyDialog(this IBusyDialogService busyDialogService) => busyDialogService.ShowBusyDialog(string.Empty);

    public static Task ShowBusyDialog(this IBusyDialogService busyDialogService, Func<Task> callback, string text,
        CancellationToken cancellationToken) => busyDialogService.ShowBusyDialog(callback, text, 0, cancellationToken);

    public static Task ShowBusyDialog(this IBusyDialogService busyDialogService, Func<Task> callback, CancellationToken cancellationToken) =>
        busyDialogService.ShowBusyDialog(callback, string.Empty, 0, cancellationToken);
}
