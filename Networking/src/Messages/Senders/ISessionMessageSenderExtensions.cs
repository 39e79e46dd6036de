/*
 * Single-property shortcuts that wrap one key, or one key/value pair, in a one-element collection.
 * Each delegates to the batch method of ISessionMessageSender and returns its response unchanged.
 */
namespace Networking.Messages.Senders;

public static class ISessionMessageSenderExtensions
{
    public static async Task<SessionPropertyOperationResponse> ClearSessionProperty(
        this ISessionMessageSender sender, string propertyKey)
    {
        return await sender.ClearSessionProperties([propertyKey]);
    }

    public static async Task<SessionPropertyOperationResponse> GetSessionProperty(
        this ISessionMessageSender sender, string propertyKey)
    {
        return await sender.GetSessionProperties([propertyKey]);
    }

    public static async Task<SessionPropertyOperationResponse> SetSessionProperty<T>(
        this ISessionMessageSender sender, string propertyKey, T value)
    {
        return await sender.SetSessionProperties([
            new SetSessionPropertyData<T>(propertyKey, value),
        ]);
    }
}
