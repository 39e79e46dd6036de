/*
 * Shared string constants naming application package files, their extensions and the metadata
 * entry inside a package.
 */
namespace Lorronix.Library.Applications;

public static class Constants
{
    public const string DefaultEntryPoint = "app.exe";

    public const string ApplicationExtension = ".virooapp";

    public const string ApplicationOldExtension = ".zip";

    public const string MetadataFileName = "metadata.yml";
}
