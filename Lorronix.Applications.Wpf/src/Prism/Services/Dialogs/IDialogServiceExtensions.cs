using Prism.Services.Dialogs;

namespace Prism.Services.Dialogs;

/// <summary>
/// The <see cref="IDialogService"/> extensions.
/// </summary>
public static class IDialogServiceExtensions
{
    /// <summary>
    /// Displays a positive dialog.
    /// </summary>
    /// <param name="dialogService">
    /// The dialog service.
    /// </param>
    /// <param name="title">
    /// The title.
    /// </param>
    /// <param name="message">
    /// The message.
    /// </param>
    /// <param name="positiveButton">
    /// The positive button.
    /// </param>
    public static async Task ShowPositiveDialog(this IDialogService dialogService, string title, string message, string positiveButton)
    {
        // Passes no callback; the returned task still completes when the dialog closes.
        await ShowPositiveDialog(dialogService, title, message, positiveButton, null);
    }

    /// <summary>
    /// Displays a positive dialog.
    /// </summary>
    /// <param name="dialogService">
    /// The dialog service.
    /// </param>
    /// <param name="title">
    /// The title.
    /// </param>
    /// <param name="message">
    /// The message.
    /// </param>
    /// <param name="positiveButton">
    /// The positive button.
    /// </param>
    /// <param name="callback">
    /// The dialog result callback.
    /// </param>
    public static async Task ShowPositiveDialog(
        this IDialogService dialogService,
        string title,
        string message,
        string positiveButton,
        Action<IDialogResult>? callback)
    {
        // These keys are read by the dialog registered as "MessageDialogViewName"; renaming one
        // here without changing the dialog leaves that value unset.
        var parameters = new DialogParameters
        {
            { "Title", title },
            { "Message", message },
            { "PositiveButtonId", positiveButton }
        };

        // Bridges Prism's callback-based Show into an awaitable task that completes once the
        // dialog closes.
        var tcs = new TaskCompletionSource<bool>();

        dialogService.Show("MessageDialogViewName", parameters, r =>
        {
            // The caller's callback runs before the task completes, so code after the await sees
            // its effects.
            callback?.Invoke(r);

            // SetResult throws if the close callback fires a second time.
            tcs.SetResult(true);
        });

        // Show is non-modal, so this await is what holds the caller until the dialog closes.
        await tcs.Task;
    }

    /// <summary>
    /// Displays positive and negative dialog.
    /// </summary>
    /// <param name="dialogService">
    /// The dialog service.
    /// </param>
    /// <param name="title">
    /// The title.
    /// </param>
    /// <param name="message">
    /// The message.
    /// </param>
    /// <param name="positiveButton">
    /// The positive button.
    /// </param>
    /// <param name="negativeButton">
    /// The negative button.
    /// </param>
    /// <param name="callback">
    /// The dialog result callback.
    /// </param>
    public static async Task ShowPositiveNegativeDialog(
        this IDialogService dialogService,
        string title,
        string message,
        string positiveButton,
        string negativeButton,
        Action<IDialogResult>? callback)
    {
        // Same keys as the positive dialog plus NegativeButtonId; the dialog shows a second button
        // only when that key is present.
        var parameters = new DialogParameters
        {
            { "Title", title },
            { "Message", message },
            { "PositiveButtonId", positiveButton },
            { "NegativeButtonId", negativeButton }
        };

        var tcs = new TaskCompletionSource<bool>();

        dialogService.Show("MessageDialogViewName", parameters, r =>
        {
            callback?.Invoke(r);

            tcs.SetResult(true);
        });

        await tcs.Task;
    }

    /// <summary>
    /// Displays positive neutral and negative dialog.
    /// </summary>
    /// <param name="dialogService">
    /// The dialog service.
    /// </param>
    /// <param name="title">
    /// The title.
    /// </param>
    /// <param name="message">
    /// The message.
    /// </param>
    /// <param name="positiveButton">
    /// The positive button.
    /// </param>
    /// <param name="neutralButton">
    /// The neutral button.
    /// </param>
    /// <param name="negativeButton">
    /// The negative button.
    /// </param>
    /// <param name="callback">
    /// The dialog result callback.
    /// </param>
    public static async Task ShowPositiveNeutralNegativeDialog(
        this IDialogService dialogService,
        string title,
        string message,
        string positiveButton,
        string neutralButton,
        string negativeButton,
        Action<IDialogResult>? callback)
    {
        var parameters = new DialogParameters
        {
            { "Title", title },
            { "Message", message },
            { "PositiveButtonId", positiveButton },
            { "NeutralButtonId", neutralButton },
            { "NegativeButtonId", negativeButton }
        };

        var tcs = new TaskCompletionSource<bool>();

        // A neutral button is added alongside positive and negative; the result passed to the
        // callback tells which one closed the dialog.
        dialogService.Show("MessageDialogViewName", parameters, r =>
        {
            callback?.Invoke(r);

            tcs.SetResult(true);
        });

        await tcs.Task;
    }

    /// <summary>
    /// Shows the dialog asynchronously.
    /// </summary>
    /// <param name="dialogService">
    /// The dialog service.
    /// </param>
    /// <param name="name">
    /// The name.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    public static async Task ShowAsync(this IDialogService dialogService, string name, CancellationToken cancellationToken)
    {
        await ShowAsync(dialogService, name, new DialogParameters(), cancellationToken);
    }

    /// <summary>
    /// Shows the dialog asynchronously.
    /// </summary>
    /// <param name="dialogService">
    /// The dialog service.
    /// </param>
    /// <param name="name">
    /// The name.
    /// </param>
    /// <param name="dialogParameters">
    /// The dialog parameters.
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    public static async Task ShowAsync(
        this IDialogService dialogService,
        string name,
        DialogParameters dialogParameters,
        CancellationToken cancellationToken)
    {
        var taskCompletionSource = new TaskCompletionSource<bool>();

        // Cancellation only ends the wait with TaskCanceledException; the dialog itself stays
        // open.
        cancellationToken.Register(() => taskCompletionSource.TrySetCanceled());

        // TrySetResult is used so a close after cancellation, or a repeated close, does not throw.
        dialogService.Show(name, dialogParameters, _ => taskCompletionSource.TrySetResult(true));

        // Completes normally on close, or throws TaskCanceledException if the token fires first.
        await taskCompletionSource.Task;
    }
}
