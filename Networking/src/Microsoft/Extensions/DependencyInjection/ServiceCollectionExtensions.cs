/*
 * Registers the networking services with the dependency injection container: the connection
 * factory, message handlers, type providers, connection provider, message processor and session
 * senders. Two Configure methods scan an assembly for message types and forward-message attribute
 * types, adding them to options lists that the type providers read when first resolved. Options
 * are built lazily, so Configure and Add calls may come in either order, as long as all of them
 * run before the service provider is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking.Connection;
using Networking.MessageHandlers;
using Networking.Messages.Senders;
using Networking.Messages.Serialization;
using Networking.Serialization;
using Networking.Messages;
using Networking.Messages.Attributes;

namespace Microsoft.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static void AddClientConnectionFactory(this IServiceCollection services)
    {
        services.AddSingleton<IClientConnectionFactory, ClientConnectionFactory>();
    }

    public static void AddMessageHandlers<TMessageHandler>(this IServiceCollection services, Assembly assembly) where TMessageHandler : class, IMessageHandler
    {
        // Interfaces count as abstract, so this keeps only concrete classes that implement
        // TMessageHandler.
        Type[] assemblyTypes = assembly.GetTypes()
                                       .Where(t => !t.IsAbstract && typeof(TMessageHandler).IsAssignableFrom(t))
                                       .ToArray();
        foreach (Type type in assemblyTypes)
        {
            services.AddSingleton(type);
            // Each handler is a singleton under its own type and is also exposed as
            // IMessageHandler through a forwarding factory. As a result, resolving all
            // IMessageHandler services yields the same instances as resolving the concrete types.
            services.AddSingleton<IMessageHandler>(provider => (IMessageHandler)provider.GetService(type)!);
        }
    }

    public static void AddMessageTypeProvider(this IServiceCollection services)
    {
        // A factory is needed because MessageTypeProvider takes a plain type list, which the
        // container cannot supply on its own. The list comes from the options filled by
        // ConfigureMessageTypeProvider. If that method runs twice for one assembly, every type
        // appears twice and the provider's constructor throws on the duplicate key.
        services.AddSingleton<IMessageTypeProvider, MessageTypeProvider>(provider =>
        {
            IList<Type> messageTypes = provider.GetRequiredService<IOptions<MessageTypeProviderOptions>>().Value.Types;
            ILoggerFactory loggerFactory = provider.GetRequiredService<ILoggerFactory>();
            return new MessageTypeProvider(messageTypes, loggerFactory);
        });
    }

    public static void AddMessageAttributeTypeProvider(this IServiceCollection services)
    {
        services.AddSingleton<IMessageAttributeTypeProvider, MessageAttributeTypeProvider>();
    }

    public static void ConfigureMessageTypeProvider(this IServiceCollection services, Assembly assembly)
    {
        services.Configure<MessageTypeProviderOptions>(options =>
        {
            foreach (Type type in assembly.GetTypes().Where(t => !t.IsInterface && !t.IsAbstract && typeof(IMessage).IsAssignableFrom(t)).ToArray())
            {
                options.Types.Add(type);
            }
        });
    }

    public static void ConfigureMessageAttributeTypeProvider(this IServiceCollection services, Assembly assembly)
    {
        services.Configure<MessageAttributeTypeProviderOptions>(options =>
        {
            // Unlike the message scan, this filter keeps abstract types and
            // ForwardMessageAttribute itself, because IsAssignableFrom is true for a type and
            // itself.
            foreach (Type type in assembly.GetTypes().Where(t => typeof(ForwardMessageAttribute).IsAssignableFrom(t)).ToArray())
            {
                options.Types.Add(type);
            }
        });
    }

    public static void AddCurrentConnectionProvider(this IServiceCollection services)
    {
        services.AddSingleton<CurrentConnectionProvider>();
        // Both interfaces resolve to the single CurrentConnectionProvider singleton, so they share
        // one instance and its state.
        services.AddSingleton<ICurrentConnectionProvider>(provider => provider.GetRequiredService<CurrentConnectionProvider>());
        services.AddSingleton<ICurrentConnectionSetter>(provider => provider.GetRequiredService<CurrentConnectionProvider>());
    }

    public static void AddDefaultMessageProcessor(this IServiceCollection services)
    {
        services.AddSingleton<IMessageProcessor, DefaultMessageProcessor>();
    }

    public static void AddSessionMessageSenders(this IServiceCollection services)
    {
        services.AddSingleton<ISessionMessageSender, SessionMessageSender>();
        services.AddSingleton<ISessionObjectMessageSender, SessionObjectMessageSender>();
        services.AddSingleton<ISessionObjectBehaviourMessageSender, SessionObjectBehaviourMessageSender>();
    }
}
