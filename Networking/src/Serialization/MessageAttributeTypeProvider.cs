/*
 * Builds the attribute type number map from the options list filled by the attribute assembly
 * scan, logging through a TypeProvider-category logger.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Networking.Messages.Serialization;

namespace Networking.Serialization;

internal sealed class MessageAttributeTypeProvider : TypeProvider, IMessageAttributeTypeProvider
{
    public MessageAttributeTypeProvider(IOptions<MessageAttributeTypeProviderOptions> typeProviderOptionsAccessor, ILoggerFactory loggerFactory)
        : base(typeProviderOptionsAccessor.Value.Types, loggerFactory.CreateLogger<TypeProvider>())
    {
    }
}
