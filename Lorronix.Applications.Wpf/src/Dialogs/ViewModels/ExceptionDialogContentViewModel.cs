/*
 * View model of an exception dialog that cannot be closed. OnDialogOpened takes Title and Message
 * from the dialog parameters and disables closing. Exit calls the application exit service, and
 * Copy puts the message on the clipboard. When the clipboard write throws, it asks Win32 which
 * window has the clipboard open and logs the name of the owning process.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using Lorronix.Applications.Application;
using Lorronix.Library.Wpf.Dialogs;

namespace Lorronix.Applications.Wpf.Dialogs.ViewModels;

[ExcludeFromCodeCoverage]
public partial class ExceptionDialogContentViewModel(
    IApplicationExitService applicationExitService,
    ILogger<ExceptionDialogContentViewModel> logger
) : DialogBaseViewModel
{
    private readonly IApplicationExitService _applicationExitService = applicationExitService;
    private readonly ILogger<ExceptionDialogContentViewModel> _logger = logger;

    [ObservableProperty]
    public partial string Message { get; set; }

    [RelayCommand]
    private void Copy()
    {
        try
        {
            // Any exception here, including one for a null Message, is logged as a clipboard lock
            // and not rethrown.
            Clipboard.SetText(Message);
        }
        catch (Exception ex)
        {
            Process? processLocking = GetProcessLockingClipboard();

            if (processLocking is not null)
            {
                _logger.LogError(ex, "Clipboard locked by: {ProcessName}", processLocking.ProcessName);
            }
            else
            {
                _logger.LogError(ex, "Clipboard locked by unknown process");
            }
        }
    }

    [RelayCommand]
    private void Exit()
    {
        _applicationExitService.Exit();
    }

    public override void OnDialogClosed()
    {
    }

    public override void OnDialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
    {
        Title = parameters.GetValue<string>("Title");
        Message = parameters.GetValue<string>("Message");

        // Set after reading the parameters, so the user cannot dismiss the dialog.
        IsCloseable = false;
    }

    private static Process? GetProcessLockingClipboard()
    {
        // Zero means no window currently has the clipboard open, so there is no process to report.
        IntPtr hwnd = GetOpenClipboardWindow();

        if (hwnd == IntPtr.Zero)
        {
            return null;
        }

        uint pid = 0;

        // The returned thread id is discarded; pid stays 0 when no owner is found.
        _ = GetWindowThreadProcessId(hwnd, out pid);

        try
        {
            // The process can exit before this lookup, and GetProcessById then throws; the catch
            // returns null, so the unknown-process message is logged instead.
            return pid != 0 ? Process.GetProcessById((int)pid) : null;
        }
        catch
        {
            return null;
        }
    }

    [LibraryImport("user32.dll", SetLastError = true)]
    private static partial IntPtr GetOpenClipboardWindow();

    [LibraryImport("user32.dll", SetLastError = true)]
    private static partial uint GetWindowThreadProcessId(IntPtr hWnd, out uint ProcessId);
}
