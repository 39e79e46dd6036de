using System.Collections.Generic;
using Lorronix.Library.Sessions.Data;

namespace Lorronix.Library.Sessions.Services;

/// <summary>
/// A service to validate the content of the session.
/// </summary>
public interface ISessionContentValidationService
{
	/// <summary>
	/// Validates the content of the session.
	/// </summary>
	/// <param name="sceneData">The scene data.</param>
	/// <param name="errorMessage">An error message if the session cannot be created.</param>
	/// <returns>True if the session is not valid.</returns>
	bool ValidateSessionContent(IEnumerable<SceneSessionData> sceneData, out string errorMessage);
}
