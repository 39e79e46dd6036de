/*
 * Opens a URI in the default browser by passing the URL to Process.Start, and if that throws,
 * running the platform opener instead: cmd start on Windows, xdg-open on Linux, open on macOS.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using Lorronix.Library.Browser;

namespace Lorronix.Library.Browser;

/// <summary>
/// Defines a service that uses default web browser.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class BrowserLauncher : IBrowserLauncher
{
  public void Open(Uri uri)
  {
    string url = uri.ToString();
    try
    {
      _ = Process.Start(url);
    }
    catch
    {
      bool isWindows = OperatingSystem.IsWindows();
      bool isLinux = OperatingSystem.IsLinux();
      bool isMacOS = OperatingSystem.IsMacOS();

      // cmd would read a bare & as a command separator and cut off the URL, so each one is
      // escaped.
      if (isWindows)
      {
        // see https://stackoverflow.com/a/29558236
        url = url.Replace("&", "^&", StringComparison.Ordinal);
        _ = new Process { StartInfo = new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true } }.Start();
      }
      else if (isLinux)
      {
        _ = new Process { StartInfo = new ProcessStartInfo("xdg-open", url) }.Start();
      }
      else if (isMacOS)
      {
        _ = new Process { StartInfo = new ProcessStartInfo("open", url) }.Start();
      }
      else
      {
        // On other platforms, the original exception is rethrown with its stack trace.
        throw;
      }
    }
  }
}
