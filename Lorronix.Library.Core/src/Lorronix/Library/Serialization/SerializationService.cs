using System.Text.Json;
using Microsoft.Extensions.Options;
using Lorronix.Library.Serialization.Json;

namespace Lorronix.Library.Serialization;

/// <summary>Hands out the JSON serializer, configured with the application's <see cref="JsonSerializerOptions" />.</summary>
public class SerializationService(IOptions<JsonSerializerOptions> jsonSerializerOptionsAccessor) : ISerializationService
{
    private readonly ISerializer _jsonSerializer = new SystemTextJsonSerializer(jsonSerializerOptionsAccessor.Value);

    public ISerializer GetJsonSerializer() => _jsonSerializer;
}
