/*
 * Opens a URI in the default browser by handing its string straight to Process.Start and, if that
 * throws, by launching a platform opener instead. On Windows the string is escaped and passed to
 * cmd's start. On Linux it goes to xdg-open and on macOS to open. Any other platform rethrows the
 * first exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

namespace Lorronix.Library.Content.Browser;

[ExcludeFromCodeCoverage()]
// Alternative way: https://github.com/cefsharp/CefSharp/blob/cefsharp/107.1.70/CefSharp/Internals/CurrentPlatformEnvironment.cs
//for details on how CefSharp does it.
internal sealed class BrowserProcessLauncher
    : IBrowserProcessLauncher
{
    public void Open(Uri uri)
    {
        var url = uri.ToString();
        try
        {
            // The bare catch below means an exception of any type from this call sends control
            // into the platform fallback.
            Process.Start(url);
        }
        catch
        {
            // Carets are doubled first so the carets added before the other operators are not
            // doubled again; for example a&b becomes a^&b.
            if (OperatingSystem.IsWindows())
            {
                // Escape URL for Windows. It's used with cmd.exe where characters such as
                // ampersand & and pipe | are command operators. Prefixing them with the cmd ^ escape character.
                url = url.Replace("^", "^^", StringComparison.Ordinal)
                    .Replace("&", "^&", StringComparison.Ordinal)
                    .Replace("|", "^|", StringComparison.Ordinal)
                    .Replace("<", "^<", StringComparison.Ordinal)
                    .Replace(">", "^>", StringComparison.Ordinal);
                // CreateNoWindow keeps the console hidden while cmd runs start.
                var proc = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "cmd",
                        Arguments = "/c start " + url,
                        CreateNoWindow = true
                    }
                };
                proc.Start();
            }
            else if (OperatingSystem.IsLinux())
            {
                var proc = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "xdg-open",
                        Arguments = url
                    }
                };
                proc.Start();
            }
            else if (OperatingSystem.IsMacOS())
            {
                var proc = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "open",
                        Arguments = url
                    }
                };
                proc.Start();
            }
            else
            {
                // A bare throw rethrows the exception from Process.Start with its original stack
                // trace.
                throw;
            }
        }
    }
}
