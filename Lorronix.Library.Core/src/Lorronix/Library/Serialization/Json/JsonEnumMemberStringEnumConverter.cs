/*
 * Converts enums to and from JSON strings and uses an EnumMember value as the name where a member
 * has one. The factory accepts any enum type and builds a closed EnumMemberConverter for it. Each
 * converter builds its value-to-name table once, when it is created.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorronix.Library.Serialization.Json;

/// <summary>Writes and reads enums as strings, using the <see cref="EnumMemberAttribute" /> value where a member has one.</summary>
public class JsonEnumMemberStringEnumConverter : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert) => typeToConvert.IsEnum;

    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        => (JsonConverter)Activator.CreateInstance(typeof(EnumMemberConverter<>).MakeGenericType(typeToConvert))!;

    private sealed class EnumMemberConverter<TEnum> : JsonConverter<TEnum> where TEnum : struct, Enum
    {
        /// <summary>
        /// Names come from the enum's public static fields, which are its members; if two members
        /// share a value, ToDictionary throws when the converter is created.
        /// </summary>
        private readonly Dictionary<TEnum, string> _names = typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static)
            .ToDictionary(field => (TEnum)field.GetValue(null)!, field => field.GetCustomAttribute<EnumMemberAttribute>()?.Value ?? field.Name);

        public override TEnum Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var text = reader.GetString();
            foreach (var (value, name) in _names)
            {
                // The match ignores case, so "Active" and "active" read as the same member.
                if (string.Equals(name, text, StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }

            // Falls back to Enum.TryParse, which also accepts a plain member name or a numeric
            // string such as "2"; any other text throws JsonException.
            return Enum.TryParse<TEnum>(text, true, out var parsed) ? parsed : throw new JsonException($"'{text}' is no {typeof(TEnum).Name}.");
        }

        /// <summary>
        /// A value with no table entry, such as a combination of flags, is written with ToString.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, TEnum value, JsonSerializerOptions options)
            => writer.WriteStringValue(_names.TryGetValue(value, out var name) ? name : value.ToString());
    }
}
