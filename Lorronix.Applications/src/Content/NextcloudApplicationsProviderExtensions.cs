using System.Collections.Generic;
using System.Globalization;
using Lorronix.Applications.Content.Nextcloud;
using Lorronix.Library.Content.WebDav;

namespace Lorronix.Applications.Content;

/// <summary>
/// Members in this extension block read single WebDAV properties and convert them; each returns
/// null when the property is absent or its text does not parse, and none of them throws on bad
/// values.
/// </summary>
public static class NextcloudApplicationsProviderExtensions
{
    extension(INextcloudApplicationsProvider nextcloudApplicationsProvider)
    {
        /// <summary>
        /// Gets the creation date of a file from its metadata.
        /// </summary>
        /// <param name="fileMetadata">The metadata dictionary for the file.</param>
        /// <returns>The file creation date, or null if not available or not parseable.</returns>
        public DateTime? GetFileCreationDate(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            string? value = nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.CreationDateProperty);

            DateTime? result = null;
            // Dates are parsed with the current UI culture, so a value written in a different
            // culture's date order may parse differently or fail and yield null. AdjustToUniversal
            // converts any offset in the text to UTC.
            if (DateTime.TryParse(value, CultureInfo.CurrentUICulture, DateTimeStyles.AdjustToUniversal, out var parsedDate))
            {
                result = parsedDate;
            }

            return result;
        }

        /// <summary>
        /// Gets the ETag of a file from its metadata.
        /// </summary>
        /// <param name="fileMetadata">The metadata dictionary for the file.</param>
        /// <returns>The ETag string, or null if not available.</returns>
        public string? GetETag(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            return nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.GetETagProperty);
        }

        /// <summary>
        /// Gets the file ID from its metadata.
        /// </summary>
        /// <param name="fileMetadata">The metadata dictionary for the file.</param>
        /// <returns>The file ID, or null if not available or not parseable as an integer.</returns>
        public int? GetFileId(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            string? value = nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.FileIdProperty);

            int? result = null;
            // Invariant culture keeps the id parse independent of the user's locale; a value
            // beyond int range, or a non-numeric one, yields null.
            if (int.TryParse(value, CultureInfo.InvariantCulture, out var id))
            {
                result = id;
            }

            return result;
        }

        /// <summary>
        /// Gets the last modified date of a file from its metadata.
        /// </summary>
        /// <param name="fileMetadata">The metadata dictionary for the file.</param>
        /// <returns>The last modified date, or null if not available or not parseable.</returns>
        public DateTime? GetFileLastModified(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            string? value = nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.GetLastModifiedProperty);

            DateTime? result = null;
            // Invariant culture matches the protocol's English date text; same UTC adjustment as
            // the creation date, so both dates stay comparable.
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var parsedDate))
            {
                result = parsedDate;
            }

            return result;
        }

        /// <summary>
        /// Gets the file size in bytes from its metadata.
        /// </summary>
        /// <param name="fileMetadata">The metadata dictionary for the file.</param>
        /// <returns>The file size in bytes, or null if not available or not parseable as a long.</returns>
        public long? GetFileSize(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            string? value = nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.GetContentLengthProperty);

            long? result = null;
            // Parsed as long so sizes above 2 GB fit; invariant culture means group separators
            // such as "1,024" do not parse and give null.
            if (long.TryParse(value, CultureInfo.InvariantCulture, out long size))
            {
                result = size;
            }

            return result;
        }

        /// <summary>
        /// Gets the identifier of a file from its metadata.
        /// </summary>
        /// <param name="fileMetadata">The metadata dictionary for the file.</param>
        /// <returns>The file identifier, or null if not available.</returns>
        public string? GetIdentifier(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            return nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.IdentifierProperty);
        }

        /// <summary>
        /// Gets the name of a file from its metadata.
        /// </summary>
        /// <param name="fileMetadata">The metadata dictionary for the file.</param>
        /// <returns>The file name, or null if not available.</returns>
        public string? GetName(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            return nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.NameProperty);
        }

        /// <summary>
        /// Gets the application version from file metadata.
        /// </summary>
        /// <param name="fileMetadata">The file metadata dictionary.</param>
        /// <returns>The application version, or null if not found.</returns>
        public string? GetApplicationVersion(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            return nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.ApplicationVersionProperty);
        }

        /// <summary>
        /// Gets the engine from file metadata.
        /// </summary>
        /// <param name="fileMetadata">The file metadata dictionary.</param>
        /// <returns>The engine, or null if not found.</returns>
        public string? GetEngine(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            return nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.EngineProperty);
        }

        /// <summary>
        /// Gets the engine version from file metadata.
        /// </summary>
        /// <param name="fileMetadata">The file metadata dictionary.</param>
        /// <returns>The engine version, or null if not found.</returns>
        public string? GetEngineVersion(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            return nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.EngineVersionProperty);
        }

        /// <summary>
        /// Gets the Lorronix version from file metadata.
        /// </summary>
        /// <param name="fileMetadata">The file metadata dictionary.</param>
        /// <returns>The Lorronix version, or null if not found.</returns>
        public string? GetLorronixVersion(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            return nextcloudApplicationsProvider.GetMetadataValue(fileMetadata, Constants.Metadata.LorronixVersionProperty);
        }

        /// <summary>
        /// Gets the Lorronix version from file metadata, shortened to major and minor parts when parseable.
        /// </summary>
        /// <param name="fileMetadata">The file metadata dictionary.</param>
        /// <returns>The short Lorronix version, the raw value if not parseable, or null if not found.</returns>
        public string? GetLorronixShortVersion(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
        {
            string? lorronixVersion = nextcloudApplicationsProvider.GetLorronixVersion(fileMetadata);
            // Only a parseable version is shortened, e.g. "2.5.1" becomes "2.5"; text such as
            // "beta" is returned unchanged.
            if (!string.IsNullOrEmpty(lorronixVersion) && Version.TryParse(lorronixVersion, out Version? version))
            {
                // ToString(2) takes major and minor only; Version.TryParse needs at least two
                // parts, so "2" is not parsed and is returned as is.
                return version.ToString(2);
            }

            return lorronixVersion;
        }
    }
}
