/*
 * Event data for a client being added or removed; EquipmentIdentifier carries the host value, and
 * Connected is true on add and false on removal.
 */
namespace Lorronix.Applications.Server.Communication.Events;

public class ConnectionChangedEventArgs : EventArgs
{
    public string EquipmentIdentifier { get; }

    public string ClientId { get; }

    public bool Connected { get; }

    public ConnectionChangedEventArgs(string equipmentIdentifier, string clientId, bool connected)
    {
        EquipmentIdentifier = equipmentIdentifier;
        ClientId = clientId;
        Connected = connected;
    }
}
