/*
 * Sets up protobuf message serialization in the container: a new RuntimeTypeModel is placed in the
 * options, the serialization provider is added, and one registerer instance is exposed both
 * through its interface and as a hosted service, so the model is filled when the host starts. The
 * ConfigureProtobuf methods scan an assembly for concrete message types and queue them in
 * registerer options. Those types reach the model only at host start, so they must be configured
 * before the host starts.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Networking.Messages;
using Networking.Messages.Serialization;
using Networking.Serialization;
using Networking.Serialization.Protobuf;
using ProtoBuf.Meta;
using System.Linq;
using System.Reflection;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static void AddProtobufSerialization(this IServiceCollection services)
    {
        // RuntimeTypeModel.Create builds a separate model instead of the default one, so types
        // registered here do not leak into the default model of protobuf-net.
        services.Configure<ProtobufSerializationOptions>(
            options => options.Model = RuntimeTypeModel.Create("AddProtobufSerialization"));
        
        services.TryAddSingleton<IMessageSerializationProvider, ProtobufMessageSerializationProvider>();
        
        // The concrete singleton is registered once, and the interface and the hosted service both
        // resolve it, so runtime registrations and startup registrations share the same instance
        // and model.
        services.TryAddSingleton<ProtobufSerializationTypeRegisterer>();
        services.TryAddSingleton<IProtobufSerializationTypeRegisterer>(
            provider => provider.GetRequiredService<ProtobufSerializationTypeRegisterer>());
        services.AddHostedService(provider => provider.GetRequiredService<ProtobufSerializationTypeRegisterer>());
    }
    
    public static void ConfigureProtobufBehaviourMessagesSerialization(this IServiceCollection services, Assembly assembly)
    {
        services.ConfigureProtobufMessagesSerialization<BehaviourMessage>(assembly);
    }

    public static void ConfigureProtobufMessagesSerialization(this IServiceCollection services, Assembly assembly)
    {
        services.ConfigureProtobufMessagesSerialization<IMessage>(assembly);
    }

    private static void ConfigureProtobufMessagesSerialization<T>(this IServiceCollection services, Assembly assembly)
        where T : IMessage
    {
        services.Configure<ProtobufSerializationTypeRegistererOptions>(options =>
        {
            // The scan runs when the options are first built, not when this method is called;
            // interfaces and abstract types are excluded because they cannot be serialized as root
            // messages.
            var messageTypes = assembly
                .GetTypes()
                .Where(t => !t.IsInterface && !t.IsAbstract && typeof(T).IsAssignableFrom(t))
                .ToArray();

            foreach (var type in messageTypes)
            {
                options.Types.Add(type);
            }
        });
    }
}
