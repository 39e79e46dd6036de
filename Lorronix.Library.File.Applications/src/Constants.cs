/*
 * File-name extensions for application packages, an older archive form, and backups.
 */
namespace Lorronix.Library.File.Applications;

public static class Constants
{
    public const string BackupExtension = ".bak";

    public const string ApplicationExtension = ".virooapp";

    public const string ApplicationOldExtension = ".zip";
}
