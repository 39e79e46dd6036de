/*
 * Sends session object requests and waits for the matching reply. Each method builds a message
 * whose Id is a fresh GUID string. It then registers a completion source through SetCallbacks,
 * with a predicate that accepts only responses whose Id matches that Id under ordinal comparison.
 * Finally it sends the message and awaits the source. Connection lookup, serialization and sending
 * go through the three services handed to the base class.
 */
using Networking.Connection;
using Networking.Serialization;

namespace Networking.Messages.Senders
{
    sealed internal class SessionObjectMessageSender : BaseMessageSender, ISessionObjectMessageSender
    {
        public SessionObjectMessageSender(
            ICurrentConnectionProvider currentConnectionProvider,
            IMessageProcessor messageProcessor,
            IMessageSerializationProvider messageSerializationProvider) :
            base(
                currentConnectionProvider,
                messageProcessor,
                messageSerializationProvider)
        {
        }

        public async Task<CreateSessionObjectResponse> CreateObjects(IEnumerable<CreateSessionObjectData> data)
        {
            // The data sequence is assigned as passed, not materialized as in the other methods.
            var message = new CreateSessionObjectMessage()
            {
                Id = Guid.NewGuid().ToString(),
                CreateSessionObjectsData = data
            };

            var taskCompletionSource = new TaskCompletionSource<CreateSessionObjectResponse>();

            // The predicate is registered before SendMessage, so it is in place before any reply
            // can be handled. Same-typed replies to other calls are skipped because their Ids
            // differ.
            SetCallbacks(
                taskCompletionSource,
                (CreateSessionObjectResponse typedMessage) => typedMessage.Id.Equals(message.Id, StringComparison.Ordinal));

            SendMessage(message);

            // The task ends only when the completion source is set, and only the registered
            // callbacks can set it, since the source goes nowhere else.
            return await taskCompletionSource.Task;
        }

        public async Task<DestroySessionObjectResponse> DestroyObjects(IEnumerable<string> objectIds)
        {
            var id = Guid.NewGuid().ToString();
            // ToArray copies the ids at this point; a null sequence throws here, before any
            // callback is registered.
            var message = new DestroySessionObjectMessage()
            {
                Id = id,
                SessionObjectIds = objectIds.ToArray()
            };

            var taskCompletionSource = new TaskCompletionSource<DestroySessionObjectResponse>();

            SetCallbacks(
                taskCompletionSource,
                (DestroySessionObjectResponse typedMessage) => typedMessage.Id.Equals(id, StringComparison.Ordinal));

            SendMessage(message);

            return await taskCompletionSource.Task;
        }

        public async Task<SessionObjectAuthorityResponse> RequestObjectsAuthority(IEnumerable<RequestSessionObjectAuthorityData> requestSessionObjectsAuthorityData)
        {
            var id = Guid.NewGuid().ToString();
            var message = new RequestSessionObjectAuthorityMessage()
            {
                Id = id,
                RequestSessionObjectsAuthorityData = [.. requestSessionObjectsAuthorityData]
            };

            var taskCompletionSource = new TaskCompletionSource<SessionObjectAuthorityResponse>();

            SetCallbacks(
                taskCompletionSource,
                (SessionObjectAuthorityResponse typedMessage) => typedMessage.Id.Equals(id, StringComparison.Ordinal));

            SendMessage(message);

            return await taskCompletionSource.Task;
        }

        public async Task<SessionObjectAuthorityResponse> LeaveObjectsAuthority(IEnumerable<string> objectIds)
        {
            var id = Guid.NewGuid().ToString();
            var message = new LeaveSessionObjectAuthorityMessage()
            {
                Id = id,
                SessionObjectIds = [.. objectIds]
            };

            var taskCompletionSource = new TaskCompletionSource<SessionObjectAuthorityResponse>();

            // Requesting and leaving authority both await SessionObjectAuthorityResponse, so only
            // the Id tells their replies apart.
            SetCallbacks(
                taskCompletionSource,
                (SessionObjectAuthorityResponse typedMessage) => typedMessage.Id.Equals(id, StringComparison.Ordinal));

            SendMessage(message);

            return await taskCompletionSource.Task;
        }
    }
}
