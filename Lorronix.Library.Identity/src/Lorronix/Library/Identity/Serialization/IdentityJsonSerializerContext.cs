using System.Text.Json;
using System.Text.Json.Serialization;
using Lorronix.Library.Identity.Keycloak.DataModel;

namespace Lorronix.Library.Identity.Serialization;
// =================================================================
// Change if any Data Model has changed
// =================================================================
[JsonSerializable(typeof(string[]))]
[JsonSerializable(typeof(RealmResponse))]
[JsonSerializable(typeof(AccountRepresentation))]
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
internal sealed partial class IdentityJsonSerializerContext : JsonSerializerContext;
