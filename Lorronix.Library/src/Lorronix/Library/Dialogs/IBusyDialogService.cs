using Lorronix.Library.Dialogs.Events;

namespace Lorronix.Library.Dialogs;

/// <summary>
/// Defines a service to show busy dialogs.
/// </summary>
public interface IBusyDialogService
{
  /// <summary>
  /// Gets a value indicating whether the dialog is visible.
  /// </summary>
  bool IsVisible { get; }

  /// <summary>
  /// Occurs when a busy dialog is changing visibility.
  /// </summary>
  event EventHandler<VisibilityChangedEventArgs> OnVisibilityChanged;

  /// <summary>
  /// Shows the busy dialog while a given callback is being executed.
  /// </summary>
  /// <param name="callback">Callback to execute.</param>
  /// <param name="text">Text to show on the busy dialog.</param>
  /// <param name="minimumDelay">Execution minimum delay.</param>
  /// <param name="cancellationToken">Token to cancel the callback.</param>
  /// <returns>The amount of time during the busy dialog was shown.</returns>
  Task ShowBusyDialog(Func<Task> callback, string text, int minimumDelay, CancellationToken cancellationToken);

  /// <summary>
  /// Shows the busy dialog.
  /// </summary>
  /// <param name="text">Text to show on the busy dialog.</param>
  void ShowBusyDialog(string text);

  /// <summary>
  /// Sets the text of the busy dialog.
  /// </summary>
  /// <param name="text">Text to show on the busy dialog.</param>
  void SetText(string text);

  /// <summary>
  /// Clears the busy dialog.
  /// </summary>
  void ClearDialog();
}
