namespace Lorronix.Library.File.Scenes;

public static class Constants
{
    /// <summary>
    /// Appended to the whole name, so "x.lorronix" is backed up as "x.lorronix.bak".
    /// </summary>
    public const string BackupExtension = ".bak";
    public const string SceneExtension = ".lorronix";
}
