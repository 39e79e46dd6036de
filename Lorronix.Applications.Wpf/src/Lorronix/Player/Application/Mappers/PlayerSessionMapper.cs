/*
 * Turns an IndexSessionData into an IndexSessionViewModel for the player. The Mapperly-generated
 * partial method copies the plain fields and the nested Application name, identifier and version,
 * calling MapIsOwner and MapSupportType for two properties. The public method then asks the
 * application provider for the session's application to set HasApplication and DisplayVersion,
 * which the generated code skips. The provider is queried twice per mapping: once inside
 * MapSupportType and once in the public method. Enums are mapped by numeric value, not by name.
 */
using Riok.Mapperly.Abstractions;
using Lorronix.Applications.ApplicationSupport;
using Lorronix.Applications.Provider;
using Lorronix.Applications.Wpf.ViewModels;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Services;

namespace Lorronix.Player.Application.Mappers;

/// <summary>
/// The player session mapper.
/// </summary>
[Mapper(EnumMappingStrategy = EnumMappingStrategy.ByValue)]
public sealed partial class PlayerSessionMapper
{
    private readonly IApplicationProvider _applicationProvider;
    private readonly ISessionService _sessionService;
    private readonly IApplicationSupportChecker _applicationSupportChecker;

    /// <summary>
    /// Initializes a new instance of the <see cref="PlayerSessionMapper"/> class.
    /// </summary>
    /// <param name="applicationProvider">
    /// The application provider.
    /// </param>
    /// <param name="sessionService">
    /// The session service.
    /// </param>
    /// <param name="applicationSupportChecker">
    /// The application support checker.
    /// </param>
    public PlayerSessionMapper(
        IApplicationProvider applicationProvider,
        ISessionService sessionService,
        IApplicationSupportChecker applicationSupportChecker)
    {
        _applicationProvider = applicationProvider;
        _sessionService = sessionService;
        _applicationSupportChecker = applicationSupportChecker;
    }

    /// <summary>
    /// Maps the specified <see cref="IndexSessionData"/> to <see cref="IndexSessionViewModel"/>.
    /// </summary>
    /// <param name="sessionData">
    /// The index session data.
    /// </param>
    /// <returns>
    /// The mapped index session view model.
    /// </returns>
    public IndexSessionViewModel IndexSessionDataToIndexSessionViewModel(IndexSessionData sessionData)
    {
        var indexSessionViewModel = InternalIndexSessionDataToIndexSessionViewModel(sessionData);
        var applicationData = _applicationProvider.Get(indexSessionViewModel.ApplicationIdentifier);

        // HasApplication must be set before the branch below, because the branch dereferences the
        // mode's CloudData or LocalData.
        indexSessionViewModel.HasApplication = MapHasApplication(indexSessionViewModel.Mode, applicationData);

        if (indexSessionViewModel.HasApplication)
        {
            // Safe to dereference here: HasApplication is true only when the provider returned
            // data and the part matching the mode (Cloud, or local for any other mode) is present.
            indexSessionViewModel.DisplayVersion = indexSessionViewModel.Mode is SessionMode.Cloud
                ? applicationData.CloudData.ApplicationVersion
                : applicationData.LocalData.ApplicationVersion;
        }
        else
        {
            // Falls back to the session's own version, for example when the provider has no entry
            // for the identifier.
            indexSessionViewModel.DisplayVersion = sessionData.Application.Version;
        }

        return indexSessionViewModel;
    }
    
    /// <summary>
    /// The two ignored targets are filled in by IndexSessionDataToIndexSessionViewModel afterwards;
    /// IsOwner and ApplicationSupport are computed from the whole source object.
    /// </summary>
    [MapperIgnoreTarget(nameof(IndexSessionViewModel.DisplayVersion))]
    [MapperIgnoreTarget(nameof(IndexSessionViewModel.HasApplication))]
    [MapProperty(nameof(@IndexSessionData.Application.Name), nameof(IndexSessionViewModel.ApplicationName))]
    [MapProperty(nameof(@IndexSessionData.Application.Identifier), nameof(IndexSessionViewModel.ApplicationIdentifier))]
    [MapProperty(nameof(@IndexSessionData.Application.Version), nameof(IndexSessionViewModel.ApplicationVersion))]
    [MapPropertyFromSource(nameof(IndexSessionViewModel.IsOwner), Use = nameof(MapIsOwner))]
    [MapPropertyFromSource(nameof(IndexSessionViewModel.ApplicationSupport), Use = nameof(MapSupportType))]
    private partial IndexSessionViewModel InternalIndexSessionDataToIndexSessionViewModel(IndexSessionData sessionData);

    private static bool MapHasApplication(SessionMode sessionMode, ApplicationData? applicationData)
    {
        if (applicationData is null)
        {
            return false;
        }

        // Any mode other than Cloud is checked against the local data.
        return sessionMode switch
        {
            SessionMode.Cloud => applicationData.CloudData is not null,
            _ => applicationData.LocalData is not null,
        };
    }

    private bool MapIsOwner(IndexSessionData session)
    {
        return _sessionService.IsSessionOwner(session);
    }

    private ApplicationSupportTypes MapSupportType(IndexSessionData session)
    {
        var application = _applicationProvider
            .Get(session.Application.Identifier);

        if (application is null)
        {
            return ApplicationSupportTypes.NotFound;
        }

        // Prefers the local engine and uses the cloud engine only when local data is absent; the
        // engine is null if both are absent.
        var engine = application.LocalData is not null ? application.LocalData.Engine : application.CloudData?.Engine;

        // The Version constructor throws if the session's version string does not parse, so
        // "1.2.3" works while "abc" raises a FormatException.
        return _applicationSupportChecker.Check(engine, new Version(session.Application.Version));
    }
}
