using System;

namespace Lorronix.Library.Sessions.Services;

/// <summary>
/// A service to get the base address of the sessions hub.
/// </summary>
public interface ISessionHubBaseAddressProvider
{
	/// <summary>
	/// Gets the base address.
	/// </summary>
	/// <returns>The base url of the server.</returns>
	Uri Get();
}
