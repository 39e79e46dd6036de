namespace Lorronix.Library.Constants.Auth;

/// <summary>
/// Names of the methods the server calls on its clients.
/// </summary>
public static class RPC
{
    public const string ValidateConnection = nameof(ValidateConnection);
}
