// Stand-in for Prism.Wpf (not served): runs an action on a view and on its view model when they implement T.
using System.Windows;

namespace Prism.Common;

public static class MvvmHelpers
{
    public static void ViewAndViewModelAction<T>(object? view, Action<T> action) where T : class
    {
        if (view is T viewAsT)
        {
            action(viewAsT);
        }

        if (view is FrameworkElement { DataContext: T viewModel } && !ReferenceEquals(viewModel, view))
        {
            action(viewModel);
        }
    }
}
