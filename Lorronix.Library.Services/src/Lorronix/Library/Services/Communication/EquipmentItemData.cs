/*
 * One equipment entry holding an identifier, UserName and UserLastName strings.
 */
namespace Lorronix.Library.Services.Communication;

public class EquipmentItemData
{
    public string Identifier { get; set; }

    public string UserName { get; set; }

    public string UserLastName { get; set; }
}
