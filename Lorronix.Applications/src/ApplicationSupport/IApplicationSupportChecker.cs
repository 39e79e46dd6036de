/*
 * Rates a version against the support ranges of an optional engine.
 */
using Lorronix.Metadata.Applications;

namespace Lorronix.Applications.ApplicationSupport;

public interface IApplicationSupportChecker
{
    ApplicationSupportTypes Check(ApplicationMetadata.EngineType? engine, Version version);
}
