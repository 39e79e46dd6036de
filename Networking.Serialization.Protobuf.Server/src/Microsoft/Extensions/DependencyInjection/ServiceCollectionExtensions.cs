/*
 * Registers a fixed list of session, behaviour and authority message types with the Protobuf
 * type-registerer options so that they appear in that options object's Types collection. Configure
 * stores a delegate that runs when the options are first built, not when this method is called.
 */
namespace Microsoft.Extensions.DependencyInjection;

using global::System;
using global::Networking;
using global::Networking.Serialization.Protobuf.Server;
using global::Networking.Messages.Serialization;
using global::Networking.Server.Abstractions.Serialization;
using global::Networking.Messages;
using global::Networking.Serialization;

/// <summary>
/// A set of extension methods for Protobuf server serialization.
/// </summary>
public static class ServiceCollectionExtensions
{
	/// <summary>
	/// Configures the default messages for protobuf serialization.
	/// </summary>
	/// <param name="services">The services collection to configure.</param>
	public static void ConfigureDefaultProtobufMessagesSerialization(this IServiceCollection services)
	{
		// Each call to this method registers another delegate, and each delegate adds the same
		// list to Types when the options are built.
		services.Configure<ProtobufSerializationTypeRegistererOptions>(options =>
		{
			foreach (var messageType in new[]
			         {
				         typeof(BehaviourRegisterData),
				         typeof(ObjectBehaviourRegisterData),
				         typeof(InitializeObjectBehavioursResponseData),
				         typeof(InitializeBehavioursResponseData),
				         typeof(CreateSessionObjectData),
				         typeof(CreateSessionObjectResponseData),
				         typeof(DestroySessionObjectResponseData),
				         typeof(RequestSessionObjectAuthorityData),
				         typeof(SessionObjectAuthorityData),
				         typeof(SessionObject),
				         typeof(JoinSessionResponse.SessionClient),
				         typeof(SessionPropertyOperationData),
				         typeof(SessionPropertyOperationResponseData)
			         })
			{
				// Types is added to and never cleared here, so types registered by other Configure
				// calls remain alongside these.
				options.Types.Add(messageType);
			}
		});
	}
}
