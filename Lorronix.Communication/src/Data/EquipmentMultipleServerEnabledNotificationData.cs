namespace Lorronix.Communication.Data;

/// <summary>Tells the servers that several of them have the same equipment enabled.</summary>
public class EquipmentMultipleServerEnabledNotificationData
{
    public string EquipmentIdentifier { get; set; } = string.Empty;

    public ServerItem[] Servers { get; set; } = [];

    public class ServerItem
    {
        public string? Host { get; set; }

        public int? Port { get; set; }

        public string? MachineName { get; set; }
    }
}
