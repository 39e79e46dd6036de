/*
 * Exposes the portal and profile labels in English, Spanish and Basque, chosen on each read from
 * the current UI culture.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Lorronix.Applications.Wpf.Resources;

internal static class Identity_ResXGenerator
{
    public static string ContentPortal => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Content Portal", "Portal de Contenidos", "Edukien ataria");
    public static string Profile => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Edit Profile", "Editar perfil", "Profila editatu");
}
