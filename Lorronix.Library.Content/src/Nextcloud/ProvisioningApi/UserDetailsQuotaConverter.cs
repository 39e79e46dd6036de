/*
 * Reads and writes a user's quota, whose fields are all optional. Read accepts any JSON value:
 * anything but an object, such as [], yields a quota with every field null, and from an object
 * only numeric "free", "used", "total" and "relative" are copied. Write emits only the fields that
 * have values, so an empty quota becomes {}, and [] read then written comes back as {}.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorronix.Library.Content.Nextcloud.ProvisioningApi;

/// <summary>
/// A user's storage quota as the provisioning API reports it.
/// </summary>
public class UserDetailsQuota
{
    public long? Free { get; set; }
    public long? Used { get; set; }
    public long? Total { get; set; }
    public double? Relative { get; set; }
}

/// <summary>
/// The provisioning API sends an empty array instead of an object for a user without quota
/// details; that reads as an empty quota.
/// </summary>
public sealed class UserDetailsQuotaConverter : JsonConverter<UserDetailsQuota>
{
    public override UserDetailsQuota Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Parsing the whole value moves the reader past it, which a converter must do before
        // returning.
        using var document = JsonDocument.ParseValue(ref reader);
        var quota = new UserDetailsQuota();
        if (document.RootElement.ValueKind != JsonValueKind.Object)
        {
            return quota;
        }

        // Non-numeric values, such as "free" given as the string "100", are skipped and stay null;
        // names match case-sensitively.
        foreach (var property in document.RootElement.EnumerateObject().Where(p => p.Value.ValueKind == JsonValueKind.Number))
        {
            switch (property.Name)
            {
                // GetInt64 throws for a number that doesn't fit a long, such as 1.5.
                case "free": quota.Free = property.Value.GetInt64(); break;
                case "used": quota.Used = property.Value.GetInt64(); break;
                case "total": quota.Total = property.Value.GetInt64(); break;
                case "relative": quota.Relative = property.Value.GetDouble(); break;
            }
        }

        return quota;
    }

    public override void Write(Utf8JsonWriter writer, UserDetailsQuota value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        WriteNumber(writer, "free", value.Free);
        WriteNumber(writer, "used", value.Used);
        WriteNumber(writer, "total", value.Total);
        if (value.Relative is { } relative)
        {
            writer.WriteNumber("relative", relative);
        }

        writer.WriteEndObject();
    }

    private static void WriteNumber(Utf8JsonWriter writer, string name, long? value)
    {
        if (value is { } number)
        {
            writer.WriteNumber(name, number);
        }
    }
}
