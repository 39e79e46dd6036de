/*
 * Shared key for the property naming the SignalR client method to invoke.
 */
namespace Lorronix.Library.Services;

public static class Constants
{
    public const string SignalRMethodName = "SignalRMethodName";
}
