/*
 * Reads, writes and deletes named values under one current-user registry key whose path comes from
 * storage options. Each method opens the key, does one operation and closes it.
 */
using Microsoft.Extensions.Options;
using Microsoft.Win32;
using Lorronix.Applications.Storage;

namespace Lorronix.Applications.Wpf.Storage;

/// <summary>
/// Provides functionality or storing, retrieving and deleting secure storage entries
/// </summary>
internal sealed class StorageService : IStorageService
{
    private readonly StorageOptions _storageConfiguration;

    public StorageService(
        IOptions<StorageOptions> storageConfigurationAccessor)
    {
        _storageConfiguration = storageConfigurationAccessor.Value;
    }

    public T? GetRegistryValue<T>(string value) 
        where T : class
    {
        var registryKey = Registry.CurrentUser.OpenSubKey(_storageConfiguration.RegistryPath);
        if (registryKey is not null)
        {
            // A missing value comes back null; a value of another type, such as a DWORD read as
            // string, throws InvalidCastException.
            var registryValue = (T?)registryKey.GetValue(name: value, defaultValue: null);
            registryKey.Close();
            return registryValue;
        }
        return null;
    }

    public void SetRegistryValue(string value, object data)
    {
        // CreateSubKey opens the key for writing, creating it first if absent.
        var registryKey = Registry.CurrentUser.CreateSubKey(_storageConfiguration.RegistryPath);
        registryKey.SetValue(value, data);
        registryKey.Close();
    }

    public void DeleteRegistryValue(string value)
    {
        var registryKey = Registry.CurrentUser.OpenSubKey(_storageConfiguration.RegistryPath, true);
        // A missing key or value is a no-op, since throwOnMissingValue is false.
        registryKey?.DeleteValue(value, false);
        registryKey?.Close();
    }
}
