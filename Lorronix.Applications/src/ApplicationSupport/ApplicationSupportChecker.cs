/*
 * Classifies a version as supported, in extended support or not supported, using per-engine
 * version bounds read from options once, at construction. GetEngineSupport picks the bound set for
 * the engine, then Check parses its three bound strings on every call and places the version among
 * them; Version.Parse throws if a configured bound is malformed.
 */
using Microsoft.Extensions.Options;
using Lorronix.Metadata.Applications;

namespace Lorronix.Applications.ApplicationSupport;

internal sealed class ApplicationSupportChecker : IApplicationSupportChecker
{
    private readonly ApplicationSupportOptions _applicationSupportOptions;

    public ApplicationSupportChecker(IOptions<ApplicationSupportOptions> applicationSupportOptionsAccessor)
    {
        _applicationSupportOptions = applicationSupportOptionsAccessor.Value;
    }

    public ApplicationSupportTypes Check(ApplicationMetadata.EngineType? engine, Version version)
    {
        ApplicationSupportOptions.EngineSupport engineToCheck = GetEngineSupport(engine);
        var extendedSupportMinimumApplicationLorronixVersion = Version.Parse(engineToCheck.ExtendedSupportMinimumApplicationLorronixVersion);
        var supportedMinimumApplicationLorronixVersion = Version.Parse(engineToCheck.SupportedMinimumApplicationLorronixVersion);
        var supportedMaximumApplicationLorronixVersion = Version.Parse(engineToCheck.SupportedMaximumApplicationLorronixVersion);

        // A version below the extended minimum or above the inclusive maximum is unsupported: with
        // bounds 1.0, 2.0 and 3.0, both 0.9 and 3.1 fail, and so does 3.0.1, because a version
        // with more parts compares higher.
        if (version < extendedSupportMinimumApplicationLorronixVersion || version > supportedMaximumApplicationLorronixVersion)
        {
            return ApplicationSupportTypes.NotSupported;
        }

        // A version between the extended and supported minimums, such as 1.5, gets
        // ExtendedSupport, while 2.0 up to 3.0 falls through to Supported.
        if (version >= extendedSupportMinimumApplicationLorronixVersion && version < supportedMinimumApplicationLorronixVersion)
        {
            return ApplicationSupportTypes.ExtendedSupport;
        }

        return ApplicationSupportTypes.Supported;
    }

    internal ApplicationSupportOptions.EngineSupport GetEngineSupport(ApplicationMetadata.EngineType? engine)
    {
        // A null engine falls back to the enum's default value; First throws when no configured
        // entry matches it.
        var engineToCheck = engine ?? default;
        return _applicationSupportOptions.Engines.First(e => e.Engine == engineToCheck);
    }
}
