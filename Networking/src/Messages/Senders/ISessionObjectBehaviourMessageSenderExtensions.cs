/*
 * Single-item shortcut that wraps one registration in a one-element array and calls the batch
 * InitializeBehaviours.
 */
namespace Networking.Messages.Senders;

public static class ISessionObjectBehaviourMessageSenderExtensions
{
    public static async Task<InitializeBehavioursResponse> InitializeBehaviours(
        this ISessionObjectBehaviourMessageSender sender, ObjectBehaviourRegisterData registerData)
    {
        return await sender.InitializeBehaviours([registerData]);
    }
}
