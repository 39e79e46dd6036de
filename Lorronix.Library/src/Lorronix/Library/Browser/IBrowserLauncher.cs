namespace Lorronix.Library.Browser;

/// <summary>
/// Defines a service that uses default web browser.
/// </summary>
public interface IBrowserLauncher
{
	/// <summary>
	/// Launches and operating system route.
	/// </summary>
	/// <param name="uri">the uri to launch.</param>
	void Open(Uri uri);
}
