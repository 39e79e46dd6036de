/*
 * Holds constant parameter keys; nameof makes each value equal its identifier, for example
 * "NewSessionParameterName".
 */
namespace Lorronix.Player.Application
{
    public static class ParameterNames
    {
        public const string NewSessionParameterName = nameof(NewSessionParameterName);
        public const string PlayFormDataParameterName = nameof(PlayFormDataParameterName);
    }
}
