/*
 * Adds session tags to log records written while a session create or delete request is handled.
 * The values are read from tags on the request's HTTP activity, so they appear only if earlier
 * request code set them there. Session id and application id, name and version are added even when
 * their values are null. Scene id, name and version are added only when set. Duration is added
 * only for delete requests.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Diagnostics.Enrichment;
using Lorronix.Sessions.Server.Extensions;

namespace Lorronix.Sessions.Server.Telemetry.Enrichers;

internal sealed class LorronixSessionsLogEnricher : ILogEnricher
{
   private readonly IServiceProvider _serviceProvider;

   public LorronixSessionsLogEnricher(
      IServiceProvider serviceProvider
   )
   {
      _serviceProvider = serviceProvider;
   }

   public void Enrich(
      IEnrichmentTagCollector collector
   )
   {
      // The accessor is resolved on each call. Logs written outside an HTTP request, or when no
      // accessor is registered, get no tags.
      var httpContext = _serviceProvider.GetService<IHttpContextAccessor>()?.HttpContext;
      if (httpContext == null)
      {
         return;
      }

      if (httpContext.IsSessionCreateRequest() || httpContext.IsSessionDeleteRequest())
      {
         // Both the feature and its Activity are assumed present; if either is null, this line
         // throws.
         var activity = httpContext.Features.Get<IHttpActivityFeature>()!.Activity!;

         collector.Add("Lorronix.Session.Id", activity.GetTagItem("Lorronix.Session.Id"));
         collector.Add("Lorronix.Session.Application.Id", activity.GetTagItem("Lorronix.Session.Application.Id"));
         collector.Add("Lorronix.Session.Application.Name", activity.GetTagItem("Lorronix.Session.Application.Name"));
         collector.Add("Lorronix.Session.Application.Version", activity.GetTagItem("Lorronix.Session.Application.Version"));

         var sceneId = activity.GetTagItem("Lorronix.Session.Scene.Id");
         if (sceneId != null)
         {
            collector.Add("Lorronix.Session.Scene.Id", sceneId);
         }

         var sceneName = activity.GetTagItem("Lorronix.Session.Scene.Name");
         if (sceneName != null)
         {
            collector.Add("Lorronix.Session.Scene.Name", sceneName);
         }

         var sceneVersion = activity.GetTagItem("Lorronix.Session.Scene.Version");
         if (sceneVersion != null)
         {
            collector.Add("Lorronix.Session.Scene.Version", sceneVersion);
         }

         if (httpContext.IsSessionDeleteRequest())
         {
            collector.Add("Lorronix.Session.Duration", activity.GetTagItem("Lorronix.Session.Duration"));
         }
      }
   }
}
