/*
 * Names the two environments, cloud and local, that application history is kept for.
 */
namespace Lorronix.Applications.Application;

public enum ApplicationEnvironments
{
    Cloud,
    Local
}
