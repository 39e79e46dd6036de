/*
 * Response body reporting whether equipment discovery is enabled.
 */
namespace Lorronix.Library.Services.Communication;

public class EquipmentDiscoverResponse
{
    public bool IsEnabled { get; set; }
}
