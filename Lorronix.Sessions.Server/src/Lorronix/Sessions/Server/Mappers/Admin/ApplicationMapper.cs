/*
 * Copies each persisted application row into an admin Application entity with the same Id,
 * SessionId, Identifier, Name and Version, keeping input order.
 */
using Lorronix.Sessions.Server.Sessions.Entities.Admin;

namespace Lorronix.Sessions.Server.Mappers.Admin;

internal sealed class ApplicationMapper
{
   public IEnumerable<Application> ToApplication(
      IEnumerable<global::Lorronix.Sessions.Persistence.Model.Application> persistedApplications
   )
   {
      // The list is filled eagerly, so the input sequence is enumerated once, here.
      var applications = new List<Application>();
      foreach (var application in persistedApplications)
      {
         var applicationAdmin = new Application
         {
            Id = application.Id,
            SessionId = application.SessionId,
            Identifier = application.Identifier,
            Name = application.Name,
            Version = application.Version
         };
         applications.Add(applicationAdmin);
      }
      return applications;
   }
}
