/*
 * Exposes the player's application provider. It passes its mapper, cache, history, thumbnail
 * services and two mode providers unchanged to the hybrid base class and adds no behavior of its
 * own.
 */
using Lorronix.Applications.Application;
using Lorronix.Applications.Cache;
using Lorronix.Applications.Content.Provider;
using Lorronix.Applications.Provider;
using Lorronix.Applications.Provider.Modes;

namespace Lorronix.Player.Library.Applications
{
    public class PlayerApplicationProvider : HybridApplicationProvider
    {
        /// <summary>
        /// Both mode providers share one type, so the local one must come first and the cloud one
        /// second; they are passed on in that order.
        /// </summary>
        public PlayerApplicationProvider(ApplicationDataMapper applicationDataMapper,
                                         IApplicationCacheService applicationCacheService,
                                         IApplicationHistoryService applicationHistoryService,
                                         IApplicationThumbnailService applicationThumbnailService,
                                         IModeApplicationProvider localApplicationProvider,
                                         IModeApplicationProvider cloudApplicationProvider) : base(applicationDataMapper, applicationCacheService, applicationHistoryService, applicationThumbnailService, localApplicationProvider, cloudApplicationProvider)
        {
        }
    }
}
