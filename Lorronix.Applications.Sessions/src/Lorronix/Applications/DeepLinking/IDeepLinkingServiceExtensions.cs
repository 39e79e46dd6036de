/*
 * Recognises a join-session deep link in the service's current Uri and extracts its session id,
 * builds such a link from the service's template, and passes one shared message key to the
 * service's Process and IsProcessed.
 */
using System.Globalization;
using System.Web;

namespace Lorronix.Applications.DeepLinking;

public static class IDeepLinkingServiceExtensions
{
    internal const string JoinSessionRequestedMessage = nameof(JoinSessionRequestedMessage);

    private const string JoinSession = "joinSession";
    private const string SessionId = "Id";

    public static bool JoinSessionRequested(this IDeepLinkingService deepLinkingService, out string? sessionId)
    {
        // A null Uri or a host other than joinSession, in any casing, falls through to return
        // false.
        if (deepLinkingService.Uri?.Host.Equals(JoinSession, StringComparison.OrdinalIgnoreCase) ?? false)
        {
            var query = HttpUtility.ParseQueryString(deepLinkingService.Uri.Query);
            sessionId = query.Get(SessionId);

            // A missing Id parameter gives null and an empty one gives "", so both report no
            // request.
            return !string.IsNullOrEmpty(sessionId);
        }

        sessionId = default;

        return false;
    }

    /// <summary>
    /// The session id fills placeholder {0} of the template, formatted with the invariant culture.
    /// </summary>
    public static string CreateJoinSessionUri(this IDeepLinkingService deepLinkingService, string sessionId) =>
        string.Format(CultureInfo.InvariantCulture, deepLinkingService.JoinSessionUrlTemplate, sessionId);

    public static void ProcessJoinSessionRequestedMessage(this IDeepLinkingService deepLinkingService) =>
        deepLinkingService.Process(JoinSessionRequestedMessage);

    public static bool IsJoinSessionRequestedMessageProcessed(this IDeepLinkingService deepLinkingService) =>
        deepLinkingService.IsProcessed(JoinSessionRequestedMessage);
}
