/*
 * Possible outcomes of a logout; Ok comes first, so it is the default value.
 */
using FluentResults;

namespace Lorronix.Library.Identity;

public enum LogoutResultCode
{
    Ok,
    ConnectionError,
    OtherError
}
