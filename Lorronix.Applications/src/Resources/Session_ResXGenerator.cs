/*
 * Exposes session messages as properties that pick English, Spanish or Basque text through
 * Helpers. The text is chosen on every read, so it follows whatever UI culture is current at that
 * moment.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Resources;

internal static class Session_ResXGenerator
{
    public static string CreateSessionError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Error creating session", "Error al crear la sesión", "Errorea sesioa sortzean");

    public static string StopSessionConfirmation => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("Are you sure you want to stop and remove this session?\n\nUsers may be connected to this session.", "¿Estás seguro de parar y eliminar esta sesión?\n\nPuede que haya usuarios conectados a la misma.", "Ziur zaude sesio hau itxi eta ezabatu nahi duzula?\n\nSesio honek konektatuta dauden erabiltzaileak izan ditzake.");
}
