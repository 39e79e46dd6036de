/*
 * Asynchronously initializes behaviours from registration data and returns the response.
 */
using Networking.Serialization;

namespace Networking.Messages.Senders
{
    public interface ISessionObjectBehaviourMessageSender
    {
        Task<InitializeBehavioursResponse> InitializeBehaviours(IEnumerable<ObjectBehaviourRegisterData> registerData);
    }
}
