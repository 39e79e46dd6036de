/*
 * Maps each given type to an integer and back. The number is the first four bytes of an MD5 hash
 * of the type's full name and assembly name, read in the machine's byte order. It therefore stays
 * the same across runs as long as those names and the byte order do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;
using System.Text;
using System.Globalization;

namespace Networking.Serialization;

public abstract class TypeProvider
{
    private readonly Dictionary<int, Type> _map;
    private readonly Dictionary<Type, int> _reverseMap;
    private readonly MD5 _md5 = MD5.Create();

    protected TypeProvider(IEnumerable<Type> types, ILogger<TypeProvider> logger)
    {
        // ToDictionary throws ArgumentException when two types yield the same number, including a
        // type listed twice, so construction fails instead of dropping one of them.
        _map = types.ToDictionary(InternalGetValueForType, e => e);
        _reverseMap = _map.ToDictionary(e => e.Value, e => e.Key);

        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(GetType()).AppendLine(" map:");
        foreach (KeyValuePair<int, Type> pair in _map)
        {
            stringBuilder.AppendLine().Append(pair.Value).Append(": ").Append(pair.Key.ToString(CultureInfo.InvariantCulture));
        }

        logger.LogDebug("{Message}", stringBuilder.ToString());
    }

    public Type? GetTypeForValue(int value)
    {
        return _map.TryGetValue(value, out Type? result) ? result : null;
    }

    public int GetValueForType(Type type)
    {
        return _reverseMap.TryGetValue(type, out int value) ? value : MessageTypeProviderConstants.NotFoundValue;
    }

    private int InternalGetValueForType(Type type)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(type.FullName + ", " + type.Assembly.GetName().Name);
        byte[] hash = _md5.ComputeHash(bytes);
        return BitConverter.ToInt32(hash, 0);
    }
}
