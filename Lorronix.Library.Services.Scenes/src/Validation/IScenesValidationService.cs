using System.Collections.Generic;

namespace Lorronix.Library.Services.Scenes.Validation;

/// <summary>
/// A service that performs validation tasks related to scene data.
/// </summary>
public interface IScenesValidationService
{
    /// <summary>
    /// Validates the scene data for duplicates.
    /// </summary>
    /// <returns>The result of the duplicated scenes validation.</returns>
    DuplicatedScenesValidationResult ValidateDuplicatedScenes();


    /// <summary>
    /// Finds duplicated scenes that match the provided scene identifier.
    /// </summary>
    /// <param name="sceneIdentifier">The unique identifier of the scene to search for duplicates.</param>
    /// <returns>An <see cref="IEnumerable{T}"/> of <see cref="DuplicatedScenesValidationResult.DuplicatedSceneItem"/> containing
    /// any scenes that match the given identifier. The enumerable will be empty if no duplicates are found.</returns>
    IEnumerable<DuplicatedScenesValidationResult.DuplicatedSceneItem> FindDuplicated(string sceneIdentifier);
}
