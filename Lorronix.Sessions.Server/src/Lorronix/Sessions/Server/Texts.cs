/*
 * Defines text keys for session error messages, each set through nameof to its own identifier, so
 * renaming a constant also changes the key string itself.
 */
namespace Lorronix.Sessions.Server
{
    public static class Texts
    {
        /// <summary>
        /// Keys come in pairs that share a stem, a Title constant and a message constant, covering
        /// join not found, delete, update and duplicate session id on create.
        /// </summary>
        public const string Sessions_SessionJoinNotFoundTitle = nameof(Sessions_SessionJoinNotFoundTitle);
        public const string Sessions_SessionJoinNotFound = nameof(Sessions_SessionJoinNotFound);

        public const string Sessions_SessionDeleteErrorTitle = nameof(Sessions_SessionDeleteErrorTitle);
        public const string Sessions_SessionDeleteError = nameof(Sessions_SessionDeleteError);

        public const string Sessions_SessionUpdateErrorTitle = nameof(Sessions_SessionUpdateErrorTitle);
        public const string Sessions_SessionUpdateError = nameof(Sessions_SessionUpdateError);

        public const string Sessions_SessionCreateDuplicatedSessionIdTitle = nameof(Sessions_SessionCreateDuplicatedSessionIdTitle);
        public const string Sessions_SessionCreateDuplicatedSessionId = nameof(Sessions_SessionCreateDuplicatedSessionId);
    }
}
