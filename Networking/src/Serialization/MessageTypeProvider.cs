/*
 * Exposes TypeProvider's type-to-number map for message types, taking the type list directly
 * rather than from options.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace Networking.Serialization;

public class MessageTypeProvider : TypeProvider, IMessageTypeProvider
{
    public MessageTypeProvider(IEnumerable<Type> types, ILoggerFactory loggerFactory) : base(types, loggerFactory.CreateLogger<TypeProvider>())
    {
    }
}
