/*
 * Each view key is produced with nameof, so its value equals its member name and changes whenever
 * the member is renamed.
 */
namespace Lorronix.Monitor.Library;

public static partial class Constants
{
    public static class Views
    {
        public const string ConfigurationDialogContent = nameof(ConfigurationDialogContent);
        public const string ExceptionDialogContent = nameof(ExceptionDialogContent);
        public const string Content = nameof(Content);
    }
}
