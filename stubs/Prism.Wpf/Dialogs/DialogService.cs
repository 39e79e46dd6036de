// Stand-in for Prism.Wpf (not served): shows a registered dialog view in its own window, hands it the parameters and
// reports the result the view model closes with (ButtonResult.None when the window is closed otherwise).
using System.Windows;
using Prism.Ioc;
using Prism.Mvvm;

namespace Prism.Services.Dialogs;

public class DialogService : IDialogService
{
    private static readonly Dictionary<string, Type> _dialogs = new(StringComparer.Ordinal);

    public void Show(string name, IDialogParameters? parameters, Action<IDialogResult>? callback) => Open(name, parameters, callback, false);

    public void ShowDialog(string name, IDialogParameters? parameters, Action<IDialogResult>? callback) => Open(name, parameters, callback, true);

    internal static void Register(string name, Type viewType)
    {
        lock (_dialogs)
        {
            _dialogs[name] = viewType;
        }
    }

    private static void Open(string name, IDialogParameters? parameters, Action<IDialogResult>? callback, bool modal) =>
        Application.Current.Dispatcher.Invoke(() =>
        {
            Type? viewType;
            lock (_dialogs)
            {
                viewType = _dialogs.GetValueOrDefault(name) ?? throw new InvalidOperationException($"No dialog is registered as '{name}'.");
            }

            var view = (FrameworkElement)ContainerLocator.Container.Resolve(viewType);
            if (view.DataContext is null)
            {
                ViewModelLocator.AutoWire(view);
            }

            var dialogAware = view.DataContext as IDialogAware ?? view as IDialogAware
                ?? throw new InvalidOperationException($"The dialog '{name}' has no IDialogAware view model.");

            var window = new Window
            {
                Content = view,
                DataContext = view.DataContext,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            window.SetBinding(Window.TitleProperty, nameof(IDialogAware.Title));
            if (Application.Current.MainWindow is { IsVisible: true } owner)
            {
                window.Owner = owner;
            }

            IDialogResult? result = null;
            void RequestClose(IDialogResult dialogResult)
            {
                result = dialogResult;
                window.Close();
            }

            dialogAware.RequestClose += RequestClose;
            window.Closing += (_, e) => e.Cancel = !dialogAware.CanCloseDialog();
            window.Closed += (_, _) =>
            {
                dialogAware.RequestClose -= RequestClose;
                dialogAware.OnDialogClosed();
                callback?.Invoke(result ?? new DialogResult(ButtonResult.None));
            };

            dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
            if (modal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        });
}
