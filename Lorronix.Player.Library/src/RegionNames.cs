/*
 * Defines two region names as string constants, each equal to its own member name.
 */
using JetBrains.Annotations;
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Player.Library;

[ExcludeFromCodeCoverage]
[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public static class RegionNames
{
    public const string MainRegion = "MainRegion";

    public const string BusyRegion = "BusyRegion";
}
