/*
 * Holds the text shown by a busy dialog. OnNavigatedTo registers with the messenger and takes the
 * "Message" navigation parameter as the first text; BusyTextUpdatedMessage then replaces it until
 * OnNavigatedFrom unregisters, so updates reach only a shown dialog.
 */
using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

using Prism.Regions;

using Lorronix.Library.Wpf.Messages;

namespace Lorronix.Library.Wpf.Dialogs.ViewModels;

[ExcludeFromCodeCoverage]
public partial class BusyDialogViewModel : ObservableObject, INavigationAware, IRecipient<BusyTextUpdatedMessage>
{
    private readonly IMessenger _messenger;

    public BusyDialogViewModel(IMessenger messenger)
    {
        _messenger = messenger;
    }


    /// <summary>
    /// The source generator builds a Text property from this field that raises change notification.
    /// </summary>
    [ObservableProperty]
    private string _text;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning false makes Prism create a new view model for each navigation instead of
        // reusing this one.
        return false;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        _messenger.UnregisterAll(this);
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        _messenger.RegisterAll(this);

        Text = navigationContext.Parameters.GetValue<string>("Message");
    }

    public void Receive(BusyTextUpdatedMessage message)
    {
        Text = message.Text;
    }
}
