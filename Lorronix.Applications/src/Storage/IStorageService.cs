/*
 * Gets, sets and deletes values by name; typed reads return a nullable class instance.
 */
namespace Lorronix.Applications.Storage
{
    public interface IStorageService
    {
        T? GetRegistryValue<T>(string value) where T : class;
        void SetRegistryValue(string value, object data);
        void DeleteRegistryValue(string value);
    }
}
