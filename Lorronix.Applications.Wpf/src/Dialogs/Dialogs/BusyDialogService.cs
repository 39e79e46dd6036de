/*
 * Shows a busy overlay by navigating a Prism region to the busy view, and hides it by navigating
 * that region back. OnVisibilityChanged is raised after each change. The async overload keeps the
 * overlay up until both the callback and a minimum delay finish, then clears it. Text updates go
 * out as messenger messages rather than through navigation.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Options;
using Prism.Regions;
using System.Diagnostics.CodeAnalysis;
using Lorronix.Applications.Dialogs;
using Lorronix.Library.Dialogs;
using Lorronix.Library.Dialogs.Events;
using Lorronix.Library.Wpf.Messages;

namespace Lorronix.Applications.Wpf.Dialogs.Dialogs;

[ExcludeFromCodeCoverage]
internal sealed class BusyDialogService(
    IMessenger messenger,
    IOptions<DialogServiceOptions> dialogOptionsAccessor,
    IRegionManager regionManager
) : IBusyDialogService
{
    private readonly IMessenger _messenger = messenger;
    private readonly IRegionManager _regionManager = regionManager;
    private readonly DialogServiceOptions _options = dialogOptionsAccessor.Value;

    public bool IsVisible { get; private set; }

    public event EventHandler<VisibilityChangedEventArgs>? OnVisibilityChanged = (
        sender,
        e
    ) => { };

    public async Task ShowBusyDialog(
        Func<Task> callback,
        string text,
        int minimumDelay,
        CancellationToken cancellationToken
    )
    {
        ShowBusyDialog(text);

        try
        {
            // Example: a 100 ms callback with minimumDelay 500 keeps the overlay for about 500 ms.
            // The token cancels only the delay, and cancellation returns quietly. The finally
            // block clears the overlay in every case, while a callback exception still propagates.
            await Task.WhenAll(callback.Invoke(), Task.Delay(minimumDelay, cancellationToken));
        }
        catch (OperationCanceledException)
        {
            return;
        }
        finally
        {
            ClearDialog();
        }
    }

    public void ShowBusyDialog(string text)
    {
        IsVisible = true;

        NavigationParameters parameters = new()
        {
            { "Message", text }
        };
        _ = _regionManager.RequestNavigate(
            _options.BusyRegionName,
            _options.BusyDialogName,
            parameters
        );

        OnVisibilityChanged?.Invoke(this, new(IsVisible));
    }

    public void SetText(string text)
    {
        _ = _messenger.Send(new BusyTextUpdatedMessage(text));
    }

    public void ClearDialog()
    {
        IsVisible = false;

        // When the region is not registered, clearing only resets IsVisible and raises the event.
        if (_regionManager.Regions.ContainsRegionWithName(_options.BusyRegionName))
        {
            _ = _regionManager.TryToGoBack(_options.BusyRegionName);
        }

        OnVisibilityChanged?.Invoke(this, new(IsVisible));
    }
}
