/*
 * Possible outcomes of a login; Ok comes first, so it is the default value.
 */
using FluentResults;

namespace Lorronix.Library.Identity;

public enum LoginResultCode
{
    Ok,
    InvalidCredentials,
    NotFullySetup,
    ConnectionError,
    OtherError
}
