/*
 * One prop entry holding identifier, name and host strings.
 */
namespace Lorronix.Library.Services.Communication;

public class PropItemData
{
    public string Identifier { get; set; }

    public string Name { get; set; }

    public string Host { get; set; }
}
