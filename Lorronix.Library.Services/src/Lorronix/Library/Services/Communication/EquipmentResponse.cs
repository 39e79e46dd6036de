/*
 * Response body wrapping a sequence of equipment entries.
 */
using System.Collections.Generic;

namespace Lorronix.Library.Services.Communication;

public class EquipmentResponse
{
    public IEnumerable<EquipmentItemData> Equipments { get; set; }
}
