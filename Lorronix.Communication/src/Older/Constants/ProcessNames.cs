/*
 * Holds three process names; Monitor and Unity repeat the values of ClientTypeNames.
 */
namespace Lorronix.Communication.Constants;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public static class ProcessNames
{
    public const string Monitor = "Monitor";

    public const string NetworkingServer = "NetworkingServer";

    public const string Unity = "Unity";
}
