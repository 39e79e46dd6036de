/*
 * Handles a client's request to create one or more session objects in the session the client
 * belongs to. Each requested object is either reported back as already existing or registered as a
 * new server-side object, with a fresh GUID id when none was given. Results are collected into
 * three lists and sent as up to three responses, in this order: a failure listing the existing
 * objects to the requester, a success broadcast to every other session client, and a success to
 * the requester. All three responses reuse the request's message Id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Server.Sessions;


namespace Networking.Server.MessageHandlers
{
	[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
	[RequiresSession]
	sealed class CreateSessionObjectMessageHandler : ServerMessageHandler<CreateSessionObjectMessage>
	{
		private readonly ISessionManager _sessionManager;

		public CreateSessionObjectMessageHandler(IMessageProcessor messageProcessor, ISessionManager sessionManager) : base(messageProcessor)
		{
			_sessionManager = sessionManager;
		}

		public override void HandleValid(IClientConnection connection, CreateSessionObjectMessage message)
		{
			// The client id found here is compared with each existing object's owner and becomes
			// the owner of new objects that request authority.
			var session = _sessionManager.GetSessionForClient(connection);
			var clientId = session.SessionClients.GetClientIdFor(connection);
			var alreadyCreatedObjects = new List<CreateSessionObjectResponseData>();
			var ownObjects = new List<CreateSessionObjectResponseData>();
			var otherClientsCreatedObjects = new List<CreateSessionObjectResponseData>();
			//Check if session object already exists.
			//Let the requester know it already exists or that it was created successfully
			foreach (var createSessionObjectData in message.CreateSessionObjectsData)
			{
				var sessionObject = session.GetSessionObject(createSessionObjectData.SessionObject.Id);
				// An existing object is never replaced. The requester gets Authority true only
				// when the stored AuthorizedClientId matches its own id under ordinal comparison,
				// and CurrentOwner tells it who holds the object.
				if (sessionObject is not null)
				{
					alreadyCreatedObjects.Add(new CreateSessionObjectResponseData
					{
						SessionObject = createSessionObjectData.SessionObject,
						Authority = sessionObject.AuthorizedClientId.Equals(clientId, StringComparison.Ordinal),
						CurrentOwner = sessionObject.AuthorizedClientId
					});
					continue;
				}

				// The lookup above runs before this step, so an empty id is looked up as given.
				// The generated GUID is written into the request's own SessionObject, which both
				// responses echo, so clients learn the new id.
				if (string.IsNullOrEmpty(createSessionObjectData.SessionObject.Id))
				{
					createSessionObjectData.SessionObject.Id = Guid.NewGuid().ToString();
				}

				//Client id is unspecified when using server as authority
				var createTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
				// When authority is not requested, the owner is the empty string. For example,
				// with RequestAuthority false, both lists carry CurrentOwner "" and Authority
				// false.
				var authorityId = createSessionObjectData.RequestAuthority ? clientId : string.Empty;
				var newSessionObject = new ServerSessionObject(createSessionObjectData.SessionObject, authorityId, createTime);
				session.AddSessionObject(newSessionObject);
				// Other clients always get Authority false. They see the same CurrentOwner as the
				// requester, so they can tell which client owns the object.
				otherClientsCreatedObjects.Add(new CreateSessionObjectResponseData
				{
					SessionObject = createSessionObjectData.SessionObject,
					Authority = false,
					CurrentOwner = (authorityId)
				});

				ownObjects.Add(new CreateSessionObjectResponseData
				{
					SessionObject = createSessionObjectData.SessionObject,
					Authority = createSessionObjectData.RequestAuthority,
					CurrentOwner = (authorityId)
				});
			}

			// One batch can mix existing and new objects, so the requester may get both a failure
			// and a success response carrying the same Id.
			if (alreadyCreatedObjects.Count > 0)
			{
				var failureResponse = new CreateSessionObjectResponse
				{
					Success = false,
					ErrorCode = (int)CreateSessionObjectResponse.ErrorType.ObjectIdAlreadyExists,
					Id = message.Id,
					CreateSessionObjectsData = alreadyCreatedObjects
				};
				SendResponseMessage(connection, failureResponse);
			}

			if (otherClientsCreatedObjects.Count > 0)
			{
				var othersResponse = new CreateSessionObjectResponse
				{
					Success = true,
					Id = message.Id,
					CreateSessionObjectsData = otherClientsCreatedObjects
				};
				// Only the requesting connection is excluded from this broadcast.
				session.SendMessageExcept(othersResponse, [connection]);
			}

			if (ownObjects.Count > 0)
			{
				var ownResponse = new CreateSessionObjectResponse
				{
					Success = true,
					Id = message.Id,
					CreateSessionObjectsData = ownObjects
				};
				SendResponseMessage(connection, ownResponse);
			}
		}

		public override void HandleInvalid(IClientConnection connection, CreateSessionObjectMessage message,
		ServerMessageHandlerStatus status)
		{
			// Only NotInSession is answered with an error response; any other status throws.
			if (status == ServerMessageHandlerStatus.NotInSession)
			{
				SendResponseMessage(connection, new CreateSessionObjectResponse
				{
					Success = false,
					ErrorCode = (int)CreateSessionObjectResponse.ErrorType.NotInSession,
					Id = message.Id,
				});
			}
			else throw new NotSupportedException($"Status not handled: {status}");
		}
	}
}
