using System.CodeDom.Compiler;
using Lorronix.Applications.Provider;
using Lorronix.Applications.Provider.Modes;
using Lorronix.Applications.Cache;

namespace Lorronix.Applications.Content.Provider;

/// <summary>
/// Provides mapping methods to convert between the shared <see cref="Lorronix.Applications.Provider.ApplicationData"/> model
/// and its cloud- and cache-specific counterpart.
/// </summary>
public class ApplicationDataMapper
{
    [GeneratedCode("Riok.Mapperly", "4.3.1.0")]
    public Lorronix.Applications.Cache.ApplicationCacheData Map(global::Lorronix.Applications.Provider.ApplicationData applicationData)
    {
        global::Lorronix.Applications.Cache.ApplicationCacheData result = new global::Lorronix.Applications.Cache.ApplicationCacheData
        {
            Identifier = applicationData.Identifier,
            Name = applicationData.Name,
            Description = applicationData.Description,
            Tags = applicationData.Tags,
            CreatedByIdentifier = applicationData.CreatedByIdentifier,
            CreatedByFirstName = applicationData.CreatedByFirstName,
            CreatedByLastName = applicationData.CreatedByLastName,
            CreatedByOrganization = applicationData.CreatedByOrganization,
            Locales = applicationData.Locales,
        };
        return result;
    }

    [GeneratedCode("Riok.Mapperly", "4.3.1.0")]
    public global::Lorronix.Applications.Provider.EnvironmentApplicationData Map(global::Lorronix.Applications.Provider.EnvironmentApplicationData environmentApplicationData)
    {
        return environmentApplicationData;
    }

    [GeneratedCode("Riok.Mapperly", "4.3.1.0")]
    public global::Lorronix.Applications.Provider.EnvironmentApplicationData Map(global::Lorronix.Applications.Provider.Modes.ApplicationData modeApplication)
    {
        global::Lorronix.Applications.Provider.EnvironmentApplicationData result = new global::Lorronix.Applications.Provider.EnvironmentApplicationData
        {
            ApplicationVersion = modeApplication.ApplicationVersion,
            Engine = modeApplication.Engine,
            EngineVersion = modeApplication.EngineVersion,
            LorronixVersion = modeApplication.LorronixVersion,
            ETag = MapNullableStringProperty(modeApplication.ETag),
            Size = modeApplication.Size,
            Created = modeApplication.Created,
            Modified = modeApplication.Modified,
            FileExtension = MapNullableStringProperty(modeApplication.FileExtension),
            ThumbnailUrl = modeApplication.ThumbnailUrl,
            ThumbnailETag = modeApplication.ThumbnailETag,
        };
        return result;
    }

    [GeneratedCode("Riok.Mapperly", "4.3.1.0")]
    public void MapWithCloudData(global::Lorronix.Applications.Provider.ApplicationData cloudData, global::Lorronix.Applications.Provider.ApplicationData applicationData)
    {
        applicationData.Id = cloudData.Id;
        applicationData.Identifier = cloudData.Identifier;
        applicationData.Name = cloudData.Name;
        applicationData.Description = cloudData.Description;
        applicationData.Tags = cloudData.Tags;
        applicationData.Locales = cloudData.Locales;
        applicationData.CreatedByIdentifier = cloudData.CreatedByIdentifier;
        applicationData.CreatedByFirstName = cloudData.CreatedByFirstName;
        applicationData.CreatedByLastName = cloudData.CreatedByLastName;
        applicationData.CreatedByOrganization = cloudData.CreatedByOrganization;
        if (cloudData.CloudData != null)
        {
            applicationData.CloudData = Map(cloudData.CloudData);
        }
        else
        {
            applicationData.CloudData = null;
        }
    }
    private static string MapNullableStringProperty(string? value)
    {
        return value ?? string.Empty;
    }
}
