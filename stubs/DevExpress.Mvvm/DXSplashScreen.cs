// Stand-in for DevExpressMvvm (not served): a splash window on its own UI thread, so it stays responsive while the application starts.
using System.Windows;
using System.Windows.Threading;

namespace DevExpress.Mvvm.UI;

public static class DXSplashScreen
{
    private static Window? _window;

    public static bool IsActive => _window is not null;

    /// <summary>Creates the window and its content on a new STA thread and returns once the window is shown.</summary>
    public static void Show(Func<object?, Window> windowCreator, Func<object?, object> splashScreenCreator,
        object? windowCreatorParameter, object? splashScreenCreatorParameter)
    {
        using var shown = new ManualResetEventSlim();
        var thread = new Thread(() =>
        {
            var window = windowCreator(windowCreatorParameter);
            window.Content = splashScreenCreator(splashScreenCreatorParameter);
            window.Closed += (_, _) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            window.Show();
            _window = window;
            shown.Set();
            Dispatcher.Run();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
        shown.Wait();
    }

    public static Window DefaultSplashScreenWindowCreator(object? parameter) => new()
    {
        WindowStyle = WindowStyle.None,
        ResizeMode = ResizeMode.NoResize,
        AllowsTransparency = true,
        Background = System.Windows.Media.Brushes.Transparent,
        ShowInTaskbar = false,
        Topmost = true,
        SizeToContent = SizeToContent.WidthAndHeight,
        WindowStartupLocation = WindowStartupLocation.CenterScreen,
    };

    /// <summary>Sets the State of the splash content's SplashScreenViewModel.</summary>
    public static void SetState(object? state) => _window?.Dispatcher.BeginInvoke(() =>
    {
        if (_window?.Content is FrameworkElement { DataContext: SplashScreenViewModel viewModel })
        {
            viewModel.State = state;
        }
    });

    public static void Close()
    {
        var window = _window;
        _window = null;
        window?.Dispatcher.BeginInvoke(window.Close);
    }
}

/// <summary>The splash content's data: the state text that SetState updates.</summary>
public class SplashScreenViewModel : System.ComponentModel.INotifyPropertyChanged
{
    private object? _state;

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    public object? State
    {
        get => _state;
        set
        {
            _state = value;
            PropertyChanged?.Invoke(this, new(nameof(State)));
        }
    }
}
