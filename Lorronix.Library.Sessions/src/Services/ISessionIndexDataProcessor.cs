using Lorronix.Library.Sessions.Data;

namespace Lorronix.Library.Sessions.Services;

/// <summary>
/// A service that process session data before setting it in the session index data.
/// </summary>
public interface ISessionIndexDataProcessor
{
	/// <summary>
	/// Sets the weight of the processor.
	/// </summary>
	int Weight { get; }

	/// <summary>
	/// Processes an index session data.
	/// </summary>
	/// <param name="data">The session data to process.</param>
	void Process(IndexSessionData data);
}
