/*
 * Gives access to the shared JSON serializer through one service.
 */
namespace Lorronix.Library.Serialization;

public interface ISerializationService
{
    ISerializer GetJsonSerializer();
}
