/*
 * Holds two client type names as constants, each equal to its field name.
 */
namespace Lorronix.Communication.Constants;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public static class ClientTypeNames
{
    public const string Monitor = "Monitor";
    public const string Unity = "Unity";
}
