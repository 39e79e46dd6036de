/*
 * Defines an internal, sealed attribute type that carries no data or arguments.
 */
using System;

namespace Microsoft.CodeAnalysis;

internal sealed class EmbeddedAttribute : Attribute
{
    public EmbeddedAttribute()
    {
    }
}
