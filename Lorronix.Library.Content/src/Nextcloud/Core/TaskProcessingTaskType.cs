using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
namespace Lorronix.Library.Content.Nextcloud.Core
{
    [GeneratedCode("NJsonSchema", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TaskProcessingTaskType
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("inputShape")]
        public System.Collections.Generic.IDictionary<string, TaskProcessingShape> InputShape { get; set; } = new System.Collections.Generic.Dictionary<string, TaskProcessingShape>();

        [JsonPropertyName("inputShapeEnumValues")]
        public System.Collections.Generic.IDictionary<string, System.Collections.Generic.IList<Anonymous2>> InputShapeEnumValues { get; set; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IList<Anonymous2>>();

        [JsonPropertyName("inputShapeDefaults")]
        public System.Collections.Generic.IDictionary<string, double> InputShapeDefaults { get; set; } = new System.Collections.Generic.Dictionary<string, double>();

        [JsonPropertyName("optionalInputShape")]
        public System.Collections.Generic.IDictionary<string, TaskProcessingShape> OptionalInputShape { get; set; } = new System.Collections.Generic.Dictionary<string, TaskProcessingShape>();

        [JsonPropertyName("optionalInputShapeEnumValues")]
        public System.Collections.Generic.IDictionary<string, System.Collections.Generic.IList<Anonymous3>> OptionalInputShapeEnumValues { get; set; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IList<Anonymous3>>();

        [JsonPropertyName("optionalInputShapeDefaults")]
        public System.Collections.Generic.IDictionary<string, double> OptionalInputShapeDefaults { get; set; } = new System.Collections.Generic.Dictionary<string, double>();

        [JsonPropertyName("outputShape")]
        public System.Collections.Generic.IDictionary<string, TaskProcessingShape> OutputShape { get; set; } = new System.Collections.Generic.Dictionary<string, TaskProcessingShape>();

        [JsonPropertyName("outputShapeEnumValues")]
        public System.Collections.Generic.IDictionary<string, System.Collections.Generic.IList<Anonymous4>> OutputShapeEnumValues { get; set; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IList<Anonymous4>>();

        [JsonPropertyName("optionalOutputShape")]
        public System.Collections.Generic.IDictionary<string, TaskProcessingShape> OptionalOutputShape { get; set; } = new System.Collections.Generic.Dictionary<string, TaskProcessingShape>();

        [JsonPropertyName("optionalOutputShapeEnumValues")]
        public System.Collections.Generic.IDictionary<string, System.Collections.Generic.IList<Anonymous5>> OptionalOutputShapeEnumValues { get; set; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IList<Anonymous5>>();

        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }
    }
}
