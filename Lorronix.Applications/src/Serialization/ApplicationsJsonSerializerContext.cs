/*
 * Gives System.Text.Json the metadata it needs to read and write ApplicationData and its member
 * types (Uri, long and string) without reflection, with case-insensitive property-name matching
 * when reading. Each public metadata property is fetched lazily through Options, which calls back
 * into the explicit resolver method at the end, and that method sends each of the four types to
 * its own Create_ method. Each Create_ method first looks for a matching converter registered in
 * the options and uses it if found; otherwise it builds the built-in metadata. ApplicationData is
 * built with its parameterless constructor and property setters when read, and written by a
 * handler that emits its four properties in a fixed order.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Lorronix.Applications.Updates;
namespace Lorronix.Applications.Serialization
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "8.0.12.11118")]
    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
    [JsonSerializable(typeof(global::Lorronix.Applications.Updates.ApplicationData))]
    internal sealed class ApplicationsJsonSerializerContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Lazily filled caches for the public metadata properties; a race can fill one twice, but
        /// both values come from the same Options.
        /// </summary>
        private JsonTypeInfo<global::System.Uri>? _Uri;
        private JsonTypeInfo<global::Lorronix.Applications.Updates.ApplicationData>? _ApplicationData;
        private JsonTypeInfo<long>? _Int64;
        private JsonTypeInfo<string>? _String;

        /// <summary>
        /// Also used by the ApplicationData write handler to write Url, so a Uri converter
        /// registered in the options applies there too.
        /// </summary>
        public JsonTypeInfo<global::System.Uri> Uri => (JsonTypeInfo<global::System.Uri>)(_Uri ??= ((JsonTypeInfo<global::System.Uri>)Options.GetTypeInfo(typeof(global::System.Uri))));

        private JsonTypeInfo<global::System.Uri> Create_Uri(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Uri>(options, out JsonTypeInfo<global::System.Uri> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::System.Uri>(options, JsonMetadataServices.UriConverter);
            }
            // Marks this context as the source of the metadata; every Create_ method does the same
            // before returning.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<global::Lorronix.Applications.Updates.ApplicationData> ApplicationData => (JsonTypeInfo<global::Lorronix.Applications.Updates.ApplicationData>)(_ApplicationData ??= ((JsonTypeInfo<global::Lorronix.Applications.Updates.ApplicationData>)Options.GetTypeInfo(typeof(global::Lorronix.Applications.Updates.ApplicationData))));

        private JsonTypeInfo<global::Lorronix.Applications.Updates.ApplicationData> Create_ApplicationData(JsonSerializerOptions options)
        {
            // If the options hold a converter for ApplicationData, that converter replaces
            // everything below, including the property list and the write handler.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Lorronix.Applications.Updates.ApplicationData>(options, out JsonTypeInfo<global::Lorronix.Applications.Updates.ApplicationData> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Lorronix.Applications.Updates.ApplicationData> objectInfo = new JsonObjectInfoValues<global::Lorronix.Applications.Updates.ApplicationData>
                {
                    // Reading always starts from an empty instance and fills it through the
                    // property setters; no constructor parameters are matched.
                    ObjectCreator = () => new global::Lorronix.Applications.Updates.ApplicationData(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => ApplicationDataPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    SerializeHandler = ApplicationDataSerializeHandler
                };
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Lorronix.Applications.Updates.ApplicationData>(options, objectInfo);
                // Null means the number handling set in the options applies.
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        
        /// <summary>
        /// Encoded once and reused on every write; output always uses these exact spellings, while
        /// reading also accepts other casings, for example "version".
        /// </summary>
        private static readonly JsonEncodedText PropName_Version = JsonEncodedText.Encode("Version");
        private static readonly JsonEncodedText PropName_Url = JsonEncodedText.Encode("Url");
        private static readonly JsonEncodedText PropName_Arguments = JsonEncodedText.Encode("Arguments");
        private static readonly JsonEncodedText PropName_Size = JsonEncodedText.Encode("Size");

        /// <summary>
        /// The array order sets the property order in the metadata; all four entries must be filled
        /// before it is returned.
        /// </summary>
        private static JsonPropertyInfo[] ApplicationDataPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[4];

            // No converter and no JSON name are given, so the JSON name is the property name and
            // the converter comes from the options.
            var info0 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lorronix.Applications.Updates.ApplicationData),
                Converter = null,
                Getter = static obj => ((global::Lorronix.Applications.Updates.ApplicationData)obj).Version,
                Setter = static (obj, value) => ((global::Lorronix.Applications.Updates.ApplicationData)obj).Version = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Version",
                JsonPropertyName = null
            };
            properties[0] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info0);

            // The Uri property takes its converter from the options, which leads back to
            // Create_Uri.
            var info1 = new JsonPropertyInfoValues<global::System.Uri>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lorronix.Applications.Updates.ApplicationData),
                Converter = null,
                Getter = static obj => ((global::Lorronix.Applications.Updates.ApplicationData)obj).Url,
                Setter = static (obj, value) => ((global::Lorronix.Applications.Updates.ApplicationData)obj).Url = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Url",
                JsonPropertyName = null
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<global::System.Uri>(options, info1);

            var info2 = new JsonPropertyInfoValues<string?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lorronix.Applications.Updates.ApplicationData),
                Converter = null,
                Getter = static obj => ((global::Lorronix.Applications.Updates.ApplicationData)obj).Arguments,
                Setter = static (obj, value) => ((global::Lorronix.Applications.Updates.ApplicationData)obj).Arguments = value!,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Arguments",
                JsonPropertyName = null
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<string?>(options, info2);

            // With number handling left to the options, which by default are strict, "Size": 2048
            // is read, but "Size": "2048" is rejected unless the options allow numbers in strings.
            var info3 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Lorronix.Applications.Updates.ApplicationData),
                Converter = null,
                Getter = static obj => ((global::Lorronix.Applications.Updates.ApplicationData)obj).Size,
                Setter = static (obj, value) => ((global::Lorronix.Applications.Updates.ApplicationData)obj).Size = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Size",
                JsonPropertyName = null
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo<long>(options, info3);

            return properties;
        }

        /// <summary>
        /// Writes the same shape that the property metadata reads, but directly, without going
        /// through that metadata.
        /// </summary>
        private void ApplicationDataSerializeHandler(Utf8JsonWriter writer, global::Lorronix.Applications.Updates.ApplicationData? value)
        {
            if (value == null)
            {
                // A null instance becomes a JSON null rather than an empty object.
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // A null Version is written as a JSON null.
            writer.WriteString(PropName_Version, value.Version);
            writer.WritePropertyName(PropName_Url);
            // Url is delegated to the Uri metadata instead of being written as a string here, so
            // that any Uri converter in the options is honored.
            JsonSerializer.Serialize(writer, value.Url, Uri);
            writer.WriteString(PropName_Arguments, value.Arguments);
            // Written as a plain JSON number, for example 2048 gives "Size":2048.
            writer.WriteNumber(PropName_Size, value.Size);

            writer.WriteEndObject();
        }

        /// <summary>
        /// Cached the same way as Uri; Int64 and String describe the types of Size and of the
        /// string properties.
        /// </summary>
        public JsonTypeInfo<long> Int64 => _Int64 ??= (JsonTypeInfo<long>)Options.GetTypeInfo(typeof(long));

        private JsonTypeInfo<long> Create_Int64(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<long>(options, out JsonTypeInfo<long> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<long>(options, JsonMetadataServices.Int64Converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public JsonTypeInfo<string> String => _String ??= (JsonTypeInfo<string>)Options.GetTypeInfo(typeof(string));

        private JsonTypeInfo<string> Create_String(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<string>(options, out JsonTypeInfo<string> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<string>(options, JsonMetadataServices.StringConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Tells the base class which options the direct write handler matches.
        /// </summary>
        protected override JsonSerializerOptions? GeneratedSerializerOptions { get; } = s_defaultOptions;
        /// <summary>
        /// This field must stay declared above Default, because static fields start in the order
        /// they appear; otherwise Default would copy a null value and throw.
        /// </summary>
        private static readonly JsonSerializerOptions s_defaultOptions = new()
        {
            PropertyNameCaseInsensitive = true,
        };

        /// <summary>
        /// Built from a copy, so the shared default options never become the options owned by this
        /// instance.
        /// </summary>
        public static ApplicationsJsonSerializerContext Default { get; } = new ApplicationsJsonSerializerContext(new JsonSerializerOptions(s_defaultOptions));

        public ApplicationsJsonSerializerContext() : base(null)
        {
        }

        public ApplicationsJsonSerializerContext(JsonSerializerOptions? options) : base(options)
        {
        }
        
        /// <summary>
        /// Any converter from the options takes priority over the built-in metadata for the type
        /// being described.
        /// </summary>
        private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(JsonSerializerOptions options, out JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
        {
            JsonConverter? converter = GetRuntimeConverterForType(typeof(TJsonMetadataType), options);
            if (converter != null)
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, converter);
                return true;
            }

            // The out value is unusable when this returns false; each caller replaces it right
            // away.
            jsonTypeInfo = null!;
            return false;
        }

        private static JsonConverter? GetRuntimeConverterForType(Type type, JsonSerializerOptions options)
        {
            // The first matching converter wins, so the order of the converters list matters: if
            // two converters both handle Uri, the one at the lower index is used.
            for (int i = 0; i < options.Converters.Count; i++)
            {
                JsonConverter? converter = options.Converters[i];
                // The null-conditional call skips null entries in the list, and comparing with
                // true treats them as no match.
                if (converter?.CanConvert(type) == true)
                {
                    // The compatibility check is skipped because CanConvert has just returned true
                    // for this type.
                    return ExpandConverter(type, converter, options, validateCanConvert: false);
                }
            }

            return null;
        }

        private static JsonConverter ExpandConverter(Type type, JsonConverter converter, JsonSerializerOptions options, bool validateCanConvert = true)
        {
            if (validateCanConvert && !converter.CanConvert(type))
            {
                throw new InvalidOperationException(string.Format("The converter '{0}' is not compatible with the type '{1}'.", converter.GetType(), type));
            }

            // A factory is turned into the concrete converter for this type; a factory that
            // returns null or another factory causes an exception.
            if (converter is JsonConverterFactory factory)
            {
                converter = factory.CreateConverter(type, options);
                if (converter is null || converter is JsonConverterFactory)
                {
                    throw new InvalidOperationException(string.Format("The converter '{0}' cannot return null or a JsonConverterFactory instance.", factory.GetType()));
                }
            }

            return converter;
        }
        /// <summary>
        /// Returns null instead of throwing when the options cannot describe the type.
        /// </summary>
        public override JsonTypeInfo? GetTypeInfo(Type type)
        {
            Options.TryGetTypeInfo(type, out JsonTypeInfo? typeInfo);
            return typeInfo;
        }

        /// <summary>
        /// Matches on exact type equality and uses the options passed in, not this context's own
        /// Options.
        /// </summary>
        JsonTypeInfo? IJsonTypeInfoResolver.GetTypeInfo(Type type, JsonSerializerOptions options)
        {
            if (type == typeof(global::System.Uri))
            {
                return Create_Uri(options);
            }
            if (type == typeof(global::Lorronix.Applications.Updates.ApplicationData))
            {
                return Create_ApplicationData(options);
            }
            if (type == typeof(long))
            {
                return Create_Int64(options);
            }
            if (type == typeof(string))
            {
                return Create_String(options);
            }
            // Any other type, including a subclass of Uri, gets null, which tells the caller this
            // context cannot describe it.
            return null;
        }
    }
}
