/*
 * Treats a missing create_session attribute as permission; when the attribute is present, its
 * boolean value alone decides.
 */
namespace Lorronix.Library.Identity;

public static class IdentityAttributeProviderExtensions
{
    public static bool CanCreateSession(this IIdentityAttributeProvider identityAttributeProvider) => !identityAttributeProvider.HasAttribute("create_session") || identityAttributeProvider.GetAttribute<bool>("create_session");
}
