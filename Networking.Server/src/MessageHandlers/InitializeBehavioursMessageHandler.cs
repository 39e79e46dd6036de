/*
 * Answers a client's request to initialize behaviours on session objects with a single response
 * holding per-object and per-behaviour results. An object missing from the session gets an
 * object-level failure, and its behaviours are skipped. For an existing object, each behaviour not
 * yet on it is added to the session first. Each behaviour is then reported with its integer id and
 * the saved messages aimed at the requesting client. The response is built before the loops and
 * holds references to the result lists, which are filled in place afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Networking.Connection;
using Networking.Messages;
using Networking.Messages.Attributes;
using Networking.Messages.Senders;
using Networking.Serialization;
using Networking.Server.Sessions;


namespace Networking.Server.MessageHandlers;

[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
[RequiresSession]
sealed class InitializeBehavioursMessageHandler : ServerMessageHandler<InitializeBehavioursMessage>
{
	private readonly ISessionManager _sessionManager;

	public InitializeBehavioursMessageHandler(IMessageProcessor messageProcessor, ISessionManager sessionManager) :
	base(messageProcessor)
	{
		_sessionManager = sessionManager;
	}

	public override void HandleValid(IClientConnection connection, InitializeBehavioursMessage message)
	{
		var session = _sessionManager.GetSessionForClient(connection);
		var clientId = session.SessionClients.GetClientIdFor(connection);
		var objectsBehavioursData = new List<InitializeObjectBehavioursResponseData>();
		// The response points at objectsBehavioursData, so entries added during the loop appear in
		// the sent response without further assignment.
		var response = new InitializeBehavioursResponse
		{
			Success = true,
			Id = message.Id,
			ObjectBehavioursData = objectsBehavioursData
		};


		foreach (var objectData in message.RegisterData)
		{
			var sessionObjectId = objectData.SessionObjectId;
			if (session.GetSessionObject(sessionObjectId) == null)
			{
				// A missing object produces one failure entry with no BehavioursData, and none of
				// its listed behaviours are touched.
				objectsBehavioursData.Add(HandleSessionObjectNotFound(sessionObjectId));
				continue;
			}

			var objectBehavioursData = new List<InitializeBehavioursResponseData>();
			var initializeObjectBehavioursResponseData = new InitializeObjectBehavioursResponseData
			{
				Success = true,
				SessionObjectId = sessionObjectId,
				BehavioursData = objectBehavioursData
			};
			// The entry is added before its behaviours are processed. This works because
			// BehavioursData references the list that the inner loop fills.
			objectsBehavioursData.Add(initializeObjectBehavioursResponseData);

			foreach (var behaviourData in objectData.BehavioursData)
			{
				var sessionBehaviour = session.GetSessionBehaviour(sessionObjectId, behaviourData.BehaviourId);
				if (sessionBehaviour == null)
				{
					objectBehavioursData.Add(GenerateSessionBehaviourData(clientId, session, sessionObjectId, behaviourData));
					continue;
				}

				objectBehavioursData.Add(GetSessionBehaviourData(clientId, session, behaviourData, sessionBehaviour));
			}
		}

		SendResponseMessage(connection, response);
	}

	/// <summary>
	/// Adds the behaviour to the object before resolving its integer id. If the id resolves to
	/// IntNotFoundValue, a BehaviourNotRegistered failure is returned and the stored behaviour is
	/// not read back.
	/// </summary>
	private static InitializeBehavioursResponseData GenerateSessionBehaviourData(string clientId, ISession session, string objectId, BehaviourRegisterData behaviourRegisterData)
	{
		session.AddBehaviourToObject(objectId, behaviourRegisterData.BehaviourId, behaviourRegisterData.PersistType);
		var intBehaviourId = session.GetIntForBehaviourId(behaviourRegisterData.BehaviourId);
		if (intBehaviourId == GuidToIntTranslation.IntNotFoundValue) return GenerateBehaviourNotRegisteredMessageData(behaviourRegisterData);
		var sessionBehaviour = session.GetSessionBehaviour(objectId, behaviourRegisterData.BehaviourId);
		return GenerateBehaviourRegisteredMessageData(clientId, intBehaviourId, sessionBehaviour);
	}

	/// <summary>
	/// For a behaviour already on the object, only its integer id is looked up; the success entry
	/// is built from the stored behaviour.
	/// </summary>
	private static InitializeBehavioursResponseData GetSessionBehaviourData(string clientId, ISession session, BehaviourRegisterData behaviourRegisterData, SessionBehaviour sessionBehaviour)
	{
		var intBehaviourId = session.GetIntForBehaviourId(behaviourRegisterData.BehaviourId);
		return GenerateBehaviourRegisteredMessageData(clientId, intBehaviourId, sessionBehaviour);
	}

	private static InitializeBehavioursResponseData GenerateBehaviourRegisteredMessageData(string clientId, int intBehaviourId,
	SessionBehaviour sessionBehaviour)
	{
		// Stays empty when the behaviour has no saved messages. Otherwise every group's messages
		// are flattened and kept only where IsMessageTarget accepts this client. For example,
		// groups of 3 and 2 messages, of which 4 target the client, yield 4 byte-array params.
		// OfType only widens the element type to MessageParam for the array.
		var messages = Array.Empty<MessageParam>();
		if (sessionBehaviour.SavedMessages is not null)
		{
			messages =
				sessionBehaviour.SavedMessages.SelectMany(sm => sm.Value)
						.Where(m => m.IsMessageTarget(clientId))
						.Select(sm => new MessageParam<byte[]> { Value = sm.MessageBytes })
						.OfType<MessageParam>()
						.ToArray();
		}

		return new InitializeBehavioursResponseData
		{
			BehaviourId = sessionBehaviour.BehaviourId,
			IntBehaviourId = intBehaviourId,
			Success = true,
			Messages = messages
		};
	}

	/// <summary>
	/// The failure entry leaves IntBehaviourId and Messages unset.
	/// </summary>
	private static InitializeBehavioursResponseData GenerateBehaviourNotRegisteredMessageData(BehaviourRegisterData behaviourData)
	{
		return new InitializeBehavioursResponseData
		{
			BehaviourId = behaviourData.BehaviourId,
			Success = false,
			ErrorCode = (int)InitializeBehavioursResponseData.ErrorType.BehaviourNotRegistered
		};
	}

	private static InitializeObjectBehavioursResponseData HandleSessionObjectNotFound(string objectId)
	{
		return new InitializeObjectBehavioursResponseData
		{
			Success = false,
			ErrorCode = (int)InitializeObjectBehavioursResponseData.ErrorType.SessionObjectNotFound,
			SessionObjectId = objectId,
		};
	}

	public override void HandleInvalid(IClientConnection connection, InitializeBehavioursMessage message,
	ServerMessageHandlerStatus status)
	{
		// Only NotInSession is answered, with the request's Id; any other status throws.
		if (status == ServerMessageHandlerStatus.NotInSession)
		{
			SendResponseMessage(connection, new InitializeBehavioursResponse { Success = false, ErrorCode = (int)InitializeBehavioursResponse.ErrorType.NotInSession, Id = message.Id });
		}
		else
		{
			throw new NotSupportedException($"Status not handled: {status}");
		}
	}
}
