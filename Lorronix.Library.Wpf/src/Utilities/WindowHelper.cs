using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Lorronix.Library.Wpf.Utilities;

/// <summary>
/// Win32 helpers for the windows of other processes.
/// </summary>
public static partial class WindowHelper
{
    private const int SwRestore = 9;

    /// <summary>
    /// Restores the process's main window if it is minimized and brings it to the foreground.
    /// </summary>
    public static void BringProcessToFront(Process process)
    {
        var handle = process.MainWindowHandle;
        if (handle == IntPtr.Zero)
        {
            return;
        }

        if (IsIconic(handle))
        {
            _ = ShowWindow(handle, SwRestore);
        }

        _ = SetForegroundWindow(handle);
    }

    [LibraryImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static partial bool IsIconic(IntPtr hWnd);

    [LibraryImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static partial bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [LibraryImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static partial bool SetForegroundWindow(IntPtr hWnd);
}
