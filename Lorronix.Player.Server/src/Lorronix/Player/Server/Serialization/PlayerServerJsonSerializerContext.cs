using System.Text.Json.Serialization;
using Lorronix.Communication.Messages;
using Lorronix.Communication.Serialization.Json;

namespace Lorronix.Player.Server.Serialization;

[JsonSourceGenerationOptions(Converters = [typeof(MessageDefinitionConverter)])]
[JsonSerializable(typeof(MessageDefinition))]
internal sealed partial class PlayerServerJsonSerializerContext : JsonSerializerContext;
