/*
 * Support levels for an application version; ApplicationSupportChecker.Check never returns
 * NotFound.
 */
namespace Lorronix.Applications.ApplicationSupport;

public enum ApplicationSupportTypes
{
    Supported,
    ExtendedSupport,
    NotSupported,
    NotFound
}
