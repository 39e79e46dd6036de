/*
 * Abstracts retrieving a Version value through a single GetVersion method.
 */
namespace Lorronix.Library.Core.Utilities;

public interface IVersionProvider
{
    Version GetVersion();
}
