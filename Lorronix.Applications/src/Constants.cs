/*
 * Gathers string constants used across the applications layer: configuration section names, named
 * HTTP client names, WebDAV property definitions for file metadata, client id names and names for
 * scheduling application downloads. Only the Metadata members are built objects; every other
 * member is a compile-time string.
 */
using System.Diagnostics.CodeAnalysis;
using Lorronix.Library.Content.WebDav;

namespace Lorronix.Applications
{
    [ExcludeFromCodeCoverage]
    public static class Constants
    {
        /// <summary>
        /// Sections are looked up by these exact strings, so a value must match the key that the
        /// configuration uses.
        /// </summary>
        public const string ApplicationsUserConfigurationSectionName = "ApplicationsUserConfiguration";

        /// <summary>
        /// Clients are picked by these names, so the same constant has to be used where a client is
        /// registered and where it is requested.
        /// </summary>
        public const string ApplicationUpdaterHttpClientName = "ApplicationUpdaterHttpClient";

        public const string DeviceLocatorHttpClientName = "DeviceLocatorHttpClient";

        public const string NetworkingHealthCheckHttpClientName = "NetworkingHealthCheckHttpClient";

        public const string IdentityUserConfigurationSectionName = "IdentityUserConfiguration";

        public const string ConfigurationSectionName = "Configuration";

        public const string ChangelogSectionName = "Changelog";

        public const string JobsSectionName = "Jobs";

        /// <summary>
        /// Each property here is expression-bodied, so every read constructs a new WebDavProperty;
        /// code that matches them relies on WebDavProperty's equality rather than reference
        /// identity.
        /// </summary>
        public static class Metadata
        {
            /// <summary>
            /// Namespace of the standard WebDAV live properties in the WebDAV region below; fileid
            /// sits under a separate namespace.
            /// </summary>
            private const string DavNamespace = "DAV:";

            private const string NextcloudNamespace = "http://nextcloud.org/ns";

            private const string OwncloudNamespace = "http://owncloud.org/ns";

            #region WebDAV

            public static WebDavProperty CreationDateProperty => new(DavNamespace, "creationdate");

            public static WebDavProperty FileIdProperty => new(OwncloudNamespace, "fileid");

            public static WebDavProperty GetETagProperty => new(DavNamespace, "getetag");

            public static WebDavProperty GetLastModifiedProperty => new(DavNamespace, "getlastmodified");

            public static WebDavProperty GetContentLengthProperty => new(DavNamespace, "getcontentlength");

            #endregion WebDAV

            #region Application

            /// <summary>
            /// Application metadata is read from custom properties under one namespace, with every
            /// property name prefixed by metadata-.
            /// </summary>
            public static WebDavProperty IdentifierProperty => new(NextcloudNamespace, "metadata-identifier");

            public static WebDavProperty NameProperty => new(NextcloudNamespace, "metadata-name");

            public static WebDavProperty ApplicationVersionProperty => new(NextcloudNamespace, "metadata-applicationVersion");

            public static WebDavProperty EngineProperty => new(NextcloudNamespace, "metadata-engine");

            /// <summary>
            /// EngineVersionProperty is exposed under the metadata-unityVersion key as it stands.
            /// </summary>
            public static WebDavProperty EngineVersionProperty => new(NextcloudNamespace, "metadata-unityVersion");

            public static WebDavProperty LorronixVersionProperty => new(NextcloudNamespace, "metadata-lorronixVersion");

            #endregion Application
        }

        /// <summary>
        /// Client id values, each equal to its field's name.
        /// </summary>
        public static class ClientIdNames
        {
            public const string ControlPanel = "ControlPanel";

            public const string Diagnostics = "Diagnostics";

            public const string Player = "Player";
        }

        /// <summary>
        /// Names for scheduling application downloads: ApplicationIdentifier, plus separate group
        /// names for the download jobs, their triggers and their executions.
        /// </summary>
        public static class Jobs
        {
            public const string ApplicationIdentifier = "ApplicationIdentifier";

            public const string ApplicationDownloadJobGroupName = "ApplicationDownloadJobGroup";

            public const string ApplicationDownloadTriggerGroupName = "ApplicationDownloadTriggerGroup";

            public const string ApplicationDownloadExecutionGroupName = "ApplicationDownloadExecutionGroup";
        }
    }
}
