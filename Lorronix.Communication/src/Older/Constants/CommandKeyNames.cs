/*
 * Holds the two command key strings, each matching its constant's name.
 */
namespace Lorronix.Communication.Constants;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public static class CommandKeyNames
{
    public const string Type = "Type";

    public const string Data = "Data";
}
