using System.Text.Json.Serialization;

namespace Lorronix.Monitor.Library.Serialization
{
    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true)]
    [JsonSerializable(typeof(global::Lorronix.Communication.Data.ProcessData))]
    [JsonSerializable(typeof(global::Lorronix.Communication.Messages.Message<global::Lorronix.Communication.Data.EquipmentMultipleServerEnabledNotificationData>))]
    internal sealed partial class MonitorJsonSerializerContext : JsonSerializerContext
    {
    }
}
