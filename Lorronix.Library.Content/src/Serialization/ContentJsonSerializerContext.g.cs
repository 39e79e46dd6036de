namespace Lorronix.Library.Content.Serialization
{
    using global::System.Text.Json.Serialization;
    using global::Lorronix.Library.Content.Nextcloud;

    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
    [JsonSerializable(typeof(NextcloudLoginRequestResponse))]
    [JsonSerializable(typeof(NextcloudCredentialsResponse))]
    internal sealed partial class ContentJsonSerializerContext : JsonSerializerContext
    {
    }
}
