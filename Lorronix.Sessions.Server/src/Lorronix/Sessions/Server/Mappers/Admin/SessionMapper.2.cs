/*
 * Declares the Mapperly mapping from a persisted session to the admin session entity, alongside
 * the application mapper it references for nested conversions.
 */
using Riok.Mapperly.Abstractions;
using Lorronix.Sessions.Server.Sessions.Entities.Admin;
using PersistenceModel = Lorronix.Sessions.Persistence.Model;
using Lorronix.Sessions.Server.Sessions.Exceptions;

namespace Lorronix.Sessions.Server.Mappers.Admin;

[Mapper]
[UseMapper<ApplicationMapper>]
internal sealed partial class SessionMapper
{
    /// <summary>
    /// Every source member listed here is skipped entirely by the generated mapping. A persisted
    /// property that is neither mapped to a target member nor listed here makes Mapperly report it
    /// as an unmapped source.
    /// </summary>
    [MapperIgnoreSource(nameof(PersistenceModel.Session.Application))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.ApplicationId))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.Scenes))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.Date))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.Description))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.OrganizationId))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.UserId))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.NetworkingHostUrl))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.NetworkingServerId))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.MaxConnections))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.Region))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.Version))]
    [MapperIgnoreSource(nameof(PersistenceModel.Session.DefaultSceneIndex))]
    public partial Session PersistenceSessionToSession(PersistenceModel.Session session);
}
