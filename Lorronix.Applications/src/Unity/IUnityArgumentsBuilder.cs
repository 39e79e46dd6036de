/*
 * Turns a name-to-value parameter map, whose values may be null, into one argument string.
 */
namespace Lorronix.Applications.Unity
{
    public interface IUnityArgumentsBuilder
    {
        string Build(IDictionary<string, object?> parameters);
    }
}
