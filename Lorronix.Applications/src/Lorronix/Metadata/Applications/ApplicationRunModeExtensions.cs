/*
 * Looks up a run mode's display name for the current culture, passing a default culture name
 * along, and returns null when DisplayName is null.
 */
namespace Lorronix.Metadata.Applications;

public static class ApplicationRunModeExtensions
{
    extension(ApplicationRunMode applicationRunMode)
    {
        public string? GetDisplayName(string currentCultureName, string defaultCultureName)
        {
            string? result = null;

            applicationRunMode.DisplayName?.TryGetValue(currentCultureName, defaultCultureName, out result);

            return result;
        }
    }
}
