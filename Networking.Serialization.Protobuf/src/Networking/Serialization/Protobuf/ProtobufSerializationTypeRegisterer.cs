/*
 * Fills the shared RuntimeTypeModel when the host starts: it first wraps each configured param
 * type as MessageParam<T> and makes it a subtype of MessageParam, then it adds each configured
 * message type with its public properties. Every step checks the model before adding, so repeated
 * registration of a type does nothing. The same methods can be called later through
 * IProtobufSerializationTypeRegisterer to add types at runtime.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking.Messages;
using Networking.Messages.Serialization;
using ProtoBuf;
using System.Collections.Concurrent;
using System.Reflection;

namespace Networking.Serialization.Protobuf;

internal sealed class ProtobufSerializationTypeRegisterer : IProtobufSerializationTypeRegisterer, IHostedService
{
    /// <summary>
    /// Passed to every Add call so that all types registered here use the same protobuf-net
    /// compatibility level.
    /// </summary>
    private const CompatibilityLevel CompatibilityLevel = ProtoBuf.CompatibilityLevel.NotSpecified;

    private readonly ILogger<ProtobufSerializationTypeRegisterer> _logger;
    private readonly ProtobufSerializationOptions _serializationOptions;
    private readonly ProtobufSerializationTypeRegistererOptions _registererOptions;

    public ProtobufSerializationTypeRegisterer(ILogger<ProtobufSerializationTypeRegisterer> logger,
        IOptions<ProtobufSerializationOptions> serializationOptionsAccessor,
        IOptions<ProtobufSerializationTypeRegistererOptions> registererOptionsAccessor)
    {
        _logger = logger;
        _serializationOptions = serializationOptionsAccessor.Value;
        _registererOptions = registererOptionsAccessor.Value;
    }

    /// <summary>
    /// Registration runs synchronously, so it is complete before the host reports that it has
    /// started.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        RegisterBuiltInMessageParamTypes(_registererOptions.MessageParamTypes);
        RegisterBuiltInTypes(_registererOptions.Types);

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    private void RegisterBuiltInMessageParamTypes(IEnumerable<Type> types)
    {
        foreach (var type in types)
        {
            RegisterMessageParamType(type);
        }
    }

    public void RegisterMessageParamType<T>()
    {
        RegisterMessageParamType(typeof(T));
    }

    /// <summary>
    /// For int, MessageParam&lt;int&gt; is added with its single Value member; MessageParam is
    /// defined once as the base, and each closed generic becomes one of its subtypes.
    /// </summary>
    public void RegisterMessageParamType(Type type)
    {
        var messageParamType = typeof(MessageParam<>).MakeGenericType(type);
        if (!_serializationOptions.Model.IsDefined(messageParamType))
        {
            _serializationOptions.Model
                .Add(messageParamType, true, CompatibilityLevel)
                .Add(nameof(MessageParam<byte>.Value));
            
            _logger.LogTrace("Registered message param type: {Type}", messageParamType);
        }

        if (!_serializationOptions.Model.IsDefined(typeof(MessageParam)))
        {
            _serializationOptions.Model.Add<MessageParam>(true, CompatibilityLevel);
        }
        
        var metaType = _serializationOptions.Model[typeof(MessageParam)];
        var subtypes = metaType.GetSubtypes();
        if (!Array.Exists(subtypes, e => e.DerivedType.Type == messageParamType))
        {
            // A new subtype takes the field number one past the last one listed: no subtypes gives
            // 1, and subtypes 1 to 3 give 4. The numbers follow registration order, so a different
            // order of MessageParamTypes gives the same type a different number.
            var nextFieldNumber = subtypes.Length != 0 ? subtypes[^1].FieldNumber + 1 : 1;
            metaType.AddSubType(nextFieldNumber, messageParamType);
            
            _logger.LogTrace("Registered message param subType: {Type}", messageParamType);
        }
    }
    
    private void RegisterBuiltInTypes(IEnumerable<Type> types)
    {
        foreach (var type in types)
        {
            RegisterType(type);
        }
    }

    /// <summary>
    /// A type that is already defined is skipped entirely, including the TypeProcessor. Otherwise
    /// its public instance property names, possibly filtered or reordered by the TypeProcessor, are
    /// added as members and numbered in array order.
    /// </summary>
    public void RegisterType(Type type)
    {
        if (_serializationOptions.Model.IsDefined(type))
        {
            return;
        }
        
        var metaType = _serializationOptions.Model.Add(type, true, CompatibilityLevel);
        _logger.LogTrace("Registered type: {Type}", type);

        var propertyNames = type
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Select(p => p.Name)
            .ToArray();
        if (_registererOptions.TypeProcessor != null)
        {
            propertyNames = _registererOptions.TypeProcessor.Invoke(type, propertyNames);
        }

        metaType.Add(propertyNames);
        _logger.LogTrace("Registered property names: {PropertyNames}", propertyNames);
    }
}
