namespace Lorronix.Applications.Content.Nextcloud
{
    using System;
    [Microsoft.Extensions.Options.OptionsValidator]
    internal sealed partial class ValidateNextcloudApplicationsProviderBackendOptions : Microsoft.Extensions.Options.IValidateOptions<global::Lorronix.Applications.Content.Nextcloud.NextcloudApplicationsProviderBackendOptions>
    {
    }
}
namespace Lorronix.Applications.Content.Jobs
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Lorronix.Applications.Jobs;

    internal sealed class ApplicationDownloadJob : Quartz.IJob, IJobProgressReporter
    {
        private readonly IPlayerApplicationDownloaderService _playerApplicationDownloaderService;
        private readonly global::Lorronix.Library.Core.Progress.IProgressFactory _progressFactory;

        public float Progress { get; private set; }

        public event EventHandler OnProgress = (sender, e) => { };

        public ApplicationDownloadJob(IPlayerApplicationDownloaderService playerApplicationDownloaderService, global::Lorronix.Library.Core.Progress.IProgressFactory progressFactory)
        {
            _playerApplicationDownloaderService = playerApplicationDownloaderService;
            _progressFactory = progressFactory;
        }

        public async ValueTask Execute(Quartz.IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            IProgress<float> progress = _progressFactory.Create<float>((value) =>
            {
                Progress = value;
                OnProgress(this, EventArgs.Empty);
            });

            string applicationIdentifier = Quartz.DataMapExtensions.GetString(context.MergedJobDataMap, "ApplicationIdentifier")!;
            await _playerApplicationDownloaderService.Download(applicationIdentifier, progress, cancellationToken);
        }
    }
}
namespace Lorronix.Applications.Content.Jobs
{
    using System;
    using Lorronix.Applications.Jobs;

    internal sealed class ApplicationDownloadJobFactory : IApplicationDownloadJobFactory
    {
        public Quartz.IJobDetail Create(string identifier)
        {
            return Quartz.JobBuilder.Create<ApplicationDownloadJob>()
                .WithIdentity(identifier, "ApplicationDownloadJobGroup")
                .UsingJobData("ApplicationIdentifier", identifier)
                .Build();
        }
    }
}
namespace Lorronix.Applications.Content.Cache
{
    [Riok.Mapperly.Abstractions.Mapper]
    public sealed partial class ApplicationCacheDataMapper
    {
        public partial global::Lorronix.Applications.Cache.CacheData ApplicationCacheDataToCacheData(global::Lorronix.Applications.Cache.ApplicationCacheData applicationData);

        public partial void ApplyUpdate(global::Lorronix.Applications.Cache.ApplicationCacheData applicationData, [Riok.Mapperly.Abstractions.MappingTarget] global::Lorronix.Applications.Cache.CacheData applicationCacheData);
    }
}
namespace Lorronix.Applications.Content.Cache
{
    public sealed partial class ApplicationCacheDataMapper
    {
        public partial global::Lorronix.Applications.Cache.ApplicationCacheData CacheDataToApplicationCacheData(global::Lorronix.Applications.Cache.CacheData cacheData);
    }
}
namespace Lorronix.Applications.Content.Cache
{
    using System;

    public sealed partial class ApplicationCacheDataMapper
    {
        public partial global::Lorronix.Applications.Cache.ThumbnailCacheData CacheDataToThumbnailCacheData(global::Lorronix.Applications.Cache.CacheData cacheData);

        public global::Lorronix.Applications.Cache.ThumbnailCacheData CacheDataToThumbnailCacheData(global::Lorronix.Applications.Cache.CacheData cacheData, global::Lorronix.Applications.Cache.ApplicationCacheService applicationCacheService)
        {
            var dest = CacheDataToThumbnailCacheData(cacheData);
            dest.ThumbnailUri = !string.IsNullOrEmpty(cacheData.ThumbnailFileName) ? new Uri(applicationCacheService.GetAbsolutePath(cacheData.ThumbnailFileName)) : null;
            return dest;
        }
    }
}
namespace Lorronix.Applications.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Threading.Tasks;

    public class ConfigurationGroup
    {
        public string Name { get; set; } = null!;
        public ICollection<ConfigurationGroupItem> Items { get; set; } = [];
    }
    public class ConfigurationGroupItem
    {
        public string Name { get; set; } = null!;
        public string Value { get; set; } = null!;
    }
    public class ConfigurationOptions
    {
        [Required]
        public string ConfigurationDialogContentName { get; set; } = null!;
    }
    public abstract class ConfigurationService
    {
        protected abstract IDictionary<string, string> GetData();

        protected IEnumerable<ConfigurationGroup> GetConfigurationGroups()
        {
            var data = GetData();
            var groups = new Dictionary<string, ConfigurationGroup>(StringComparer.Ordinal);

            foreach (var item in data)
            {
                var keyParts = item.Key.Split('.');
                var groupKey = keyParts[0];

                if (!groups.TryGetValue(groupKey, out var group))
                {
                    group = new ConfigurationGroup { Name = groupKey };
                    groups.Add(groupKey, group);
                }

                var itemName = string.Join('.', keyParts.Skip(1));

                group.Items.Add(new ConfigurationGroupItem
                {
                    Name = itemName,
                    Value = item.Value
                });
            }

            return groups.Select(g => g.Value).ToArray();
        }
    }
    [Microsoft.Extensions.Options.OptionsValidator]
    internal sealed partial class ValidateConfigurationOptions : Microsoft.Extensions.Options.IValidateOptions<global::Lorronix.Applications.Configuration.ConfigurationOptions>
    {
    }
}
namespace Lorronix.Applications.CommandLine
{
    using System;
    using global::CommandLine;

    public class CommandLineOptions
    {
        [Option("machineName", Required = false, HelpText = "Set machine name.")]
        public string? MachineName { get; set; }
        [Option("configurationPath", Required = false, HelpText = "Sets an alternative path to the configuration file. This way you can overwrite one or more values.")]
        public string? ConfigurationPath { get; set; }
        [Option("userConfigurationPath", Required = false, HelpText = "Sets an alternative path to the user configuration file. This way you can overwrite one or more values.")]
        public string? UserConfigurationPath { get; set; }
        [Option("allowMultipleInstances", Required = false, HelpText = "Allow multiple instances.")]
        public bool AllowMultipleInstances { get; set; }
    }
}
namespace Lorronix.Applications.Changelog
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Options;
    using Lorronix.Library.File.UserSettings;

    internal sealed class ChangelogContentProvider : IChangelogContentProvider
    {
        private readonly ChangelogOptions _changelogOptions;

        public ChangelogContentProvider(IOptions<ChangelogOptions> changelogOptionsAccessor)
        {
            _changelogOptions = changelogOptionsAccessor.Value;
        }

        public async Task<string> GetChangelogContent(CultureInfo cultureInfo, CancellationToken cancellationToken)
        {
            var assembly = Assembly.Load(_changelogOptions.AssemblyName);
            var changelogPath = string.Format(_changelogOptions.ChangelogResourcePath, cultureInfo.Name);
            var resourceName = assembly.GetName().Name + "." + changelogPath;
            var stream = assembly.GetManifestResourceStream(resourceName)!;

            var streamTarget = new MemoryStream();
            await stream.CopyToAsync(streamTarget, cancellationToken);
            var changelogContent = Encoding.UTF8.GetString(streamTarget.ToArray());
            return changelogContent;
        }
    }
    public class ChangelogOptions
    {
        [Required]
        public string ChangelogResourcePath { get; set; } = null!;
        [Required]
        public string AssemblyName { get; set; } = null!;
    }
    public abstract class ChangelogService : IChangelogService
    {
        private readonly IChangelogContentProvider _changelogContentProvider;
        private readonly Localization.ILocalizationService _localizationService;
        private readonly Lorronix.Library.File.UserSettings.IUserSettingsWriterService _userSettingsWriterService;
        private readonly ChangelogUserOptions _changelogUserOptions;
        private readonly Version _currentVersion;

        protected ChangelogService(IChangelogContentProvider changelogContentProvider,
                                   Localization.ILocalizationService localizationService,
                                   IOptions<ChangelogUserOptions> changelogUserOptionsAccessor,
                                   Lorronix.Library.File.UserSettings.IUserSettingsWriterService userSettingsWriterService,
                                   Lorronix.Library.Core.Utilities.IVersionProvider versionProvider)
        {
            _changelogContentProvider = changelogContentProvider;
            _localizationService = localizationService;
            _userSettingsWriterService = userSettingsWriterService;
            _changelogUserOptions = changelogUserOptionsAccessor.Value;
            _currentVersion = versionProvider.GetVersion();
        }

        public bool ChangelogShownForCurrentVersion()
        {
            if (string.IsNullOrEmpty(_changelogUserOptions.LastShownChangelogVersion))
            {
                return false;
            }

            return Version.Parse(_changelogUserOptions.LastShownChangelogVersion!).Equals(_currentVersion);
        }

        public async Task ShowChangelog(CancellationToken cancellationToken)
        {
            var changelogContent = await GetLocalizedChangelog(cancellationToken);
            await ShowChangelogView(changelogContent, cancellationToken);
            _changelogUserOptions.LastShownChangelogVersion = _currentVersion.ToString();
            await _userSettingsWriterService.WriteChangelogSettings(_changelogUserOptions, cancellationToken);
        }

        protected abstract Task ShowChangelogView(string changelogContent, CancellationToken cancellationToken);

        private async Task<string> GetLocalizedChangelog(CancellationToken cancellationToken)
        {
            // Hack because .net does not recognize Catalan language (Valencia) ca-ES-valencia tag
            // Should switch to resx when https://github.com/dotnet/runtime/issues/49662 was fixed
            var cultureInfo = _localizationService.CurrentCulture;

            if (cultureInfo.Name.Equals("ca-ES-valencia", StringComparison.OrdinalIgnoreCase))
            {
                cultureInfo = new CultureInfo("ca-ES");
            }

            var changelogContent = await _changelogContentProvider.GetChangelogContent(cultureInfo, cancellationToken);
            return changelogContent;
        }
    }
    public class ChangelogUserOptions
    {
        public string? LastShownChangelogVersion { get; set; }
    }
}
namespace Lorronix.Applications.Brand
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;

    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ApplicationBrandAttribute : Attribute
    {
        public string Brand { get; }

        public ApplicationBrandAttribute(string brand)
        {
            Brand = brand;
        }
    }

    public class ApplicationBrandOptions
    {
        [System.ComponentModel.DataAnnotations.Required]
        public string ApplicationName { get; set; } = null!;
        [System.ComponentModel.DataAnnotations.Required]
        public string ApplicationTitle { get; set; } = null!;
    }
}
namespace Lorronix.Applications.Brand
{
    using System;
    using System.Reflection;
    using global::Microsoft.Extensions.Options;

    public class ApplicationBrandProvider : IApplicationBrandProvider
    {
        private readonly ApplicationBrandOptions _brandOptions;

        public ApplicationBrandProvider(IOptions<ApplicationBrandOptions> brandOptionsAccessor)
        {
            _brandOptions = brandOptionsAccessor.Value;
        }

        public string? GetBrand()
        {
            return GetBrand(Assembly.GetEntryAssembly()!);
        }

        public string? GetApplicationName()
        {
            return _brandOptions.ApplicationName;
        }

        public string? GetApplicationTitle()
        {
            return _brandOptions.ApplicationTitle;
        }

        internal static string? GetBrand(Assembly assembly)
        {
            return assembly.GetCustomAttribute<ApplicationBrandAttribute>()?.Brand;
        }
    }
}
namespace Lorronix.Applications.Brand
{
    using Microsoft.Extensions.Options;

    [Microsoft.Extensions.Options.OptionsValidator]
    internal sealed partial class ValidateApplicationBrandOptions : Microsoft.Extensions.Options.IValidateOptions<global::Lorronix.Applications.Brand.ApplicationBrandOptions>
    {
    }
}
namespace Lorronix.Applications.Brand
{
    using System;

    public static class ApplicationBrandProviderExtensions
    {
        private const string IglooPlayer = "IglooPlayer";

        public static bool IsIglooPlayer(this IApplicationBrandProvider playerBrandProvider)
        {
            return playerBrandProvider.GetBrand()!.Equals(IglooPlayer, StringComparison.Ordinal);
        }
    }
}
namespace Lorronix.Applications.Application
{
    using System;
    using System.Text.RegularExpressions;

    public static partial class ApplicationData
    {
        private const string DefaultIdentifierRegexPattern = "(?:\\b|_)SceneLoader(?=\\b|_)[-_]?";

        /// <summary>
        ///     Gets a <see cref="Regex"/> pattern to match the default application identifier.
        /// </summary>
        /// <returns>
        ///     A <see cref="Regex"/> that matches if <see cref="DefaultIdentifierRegexPattern"/> was found.
        /// </returns>
        [GeneratedRegex(DefaultIdentifierRegexPattern, RegexOptions.IgnoreCase, 1000)]
        private static partial Regex DefaultIdentifierRegex { get; }

        public static bool IsLikeDefaultIdentifier(string? identifier)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(identifier))
            {
                result = DefaultIdentifierRegex.IsMatch(identifier);
            }

            return result;
        }
    }
}
namespace Lorronix.Applications.Application
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Options;

    internal sealed class ApplicationHistoryService : IApplicationHistoryService
    {
        private const int MaxApplications = 5;
        private readonly ApplicationUserOptions _applicationUserOptions;
        private readonly Lorronix.Library.File.UserSettings.IUserSettingsWriterService _userSettingsWriterService;

        public ApplicationHistoryService(Lorronix.Library.File.UserSettings.IUserSettingsWriterService userSettingsWriterService, IOptions<ApplicationUserOptions> applicationUserOptionsAccessor)
        {
            _applicationUserOptions = applicationUserOptionsAccessor.Value;
            _userSettingsWriterService = userSettingsWriterService;
        }

        public IEnumerable<ApplicationHistoryData> GetRanApplications(ApplicationEnvironments environment)
        {
            var result = new List<ApplicationHistoryData>();

            if (environment == ApplicationEnvironments.Local)
            {
                if (_applicationUserOptions.LastSelectedLocalApplications is not null)
                {
                    result.AddRange(_applicationUserOptions.LastSelectedLocalApplications);
                }
            }
            else
            {
                if (_applicationUserOptions.LastSelectedCloudApplications is not null)
                {
                    result.AddRange(_applicationUserOptions.LastSelectedCloudApplications);
                }
            }

            return result;
        }

        public async Task SaveRanApplication(string identifier, Version? version, ApplicationEnvironments environment, CancellationToken cancellationToken)
        {
            var ranApplication = new ApplicationHistoryData(identifier, version);
            var data = GetRanApplications(environment).ToList();

            if (data.Remove(ranApplication))
            {
                data.Insert(0, ranApplication);
            }
            else
            {
                data.Insert(0, ranApplication);
                if (data.Count > MaxApplications)
                {
                    data.RemoveAt(MaxApplications);
                }
            }

            await SaveLastSelectedApplications(data, environment, cancellationToken);
        }

        public async Task RemoveFromHistoryIfNotFound(IEnumerable<string> availableIdentifiers, ApplicationEnvironments environment, CancellationToken cancellationToken)
        {
            var data = GetRanApplications(environment).ToList();

            if (data.Count == 0)
            {
                return;
            }

            var filteredIdentifiers = availableIdentifiers.Distinct(StringComparer.Ordinal).ToArray();
            var remove = data.Where(application => !filteredIdentifiers.Contains(application.Identifier, StringComparer.Ordinal)).ToArray();

            foreach (var item in remove)
            {
                data.Remove(item);
            }

            await SaveLastSelectedApplications(data, environment, cancellationToken);
        }

        private async Task SaveLastSelectedApplications(IEnumerable<ApplicationHistoryData> data, ApplicationEnvironments environment, CancellationToken cancellationToken)
        {
            if (environment == ApplicationEnvironments.Cloud)
            {
                _applicationUserOptions.LastSelectedCloudApplications = data;
            }
            else
            {
                _applicationUserOptions.LastSelectedLocalApplications = data;
            }

            await _userSettingsWriterService.Write("ApplicationsUserConfiguration", _applicationUserOptions, cancellationToken);
        }
    }
}
namespace Lorronix.Applications.Application
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Lorronix.Applications.Application.Events;
    using Lorronix.Applications.Updates;
    using Lorronix.Library.Core.Progress;
    using Lorronix.Library.File.Files;
    using global::System.IO.Abstractions;

    public abstract class ApplicationUpdateService : IApplicationUpdateService
    {
        private readonly IApplicationUpdater _applicationUpdater;
        private readonly IFileDownloader _fileDownloader;
        private readonly IFileSystem _fileSystem;
        private readonly IProgressFactory _progressFactory;

        protected ApplicationUpdateService(IApplicationUpdater applicationUpdater, IFileDownloader fileDownloader, IFileSystem fileSystem, IProgressFactory progressFactory)
        {
            _applicationUpdater = applicationUpdater;
            _fileDownloader = fileDownloader;
            _fileSystem = fileSystem;
            _progressFactory = progressFactory;
        }

        public event EventHandler<ApplicationUpdatesCheckedEventArgs> OnApplicationUpdatesChecked = (sender, e) => { };
        public event EventHandler OnDownloadNoSpaceLeft = (sender, e) => { };
        public event EventHandler<ApplicationDownloadProgressChangedEventArgs> OnApplicationDownloadProgressChanged = (sender, e) => { };
        public event EventHandler OnApplicationDownloadError = (sender, e) => { };
        public event EventHandler OnApplicationDownloaded = (sender, e) => { };

        public async Task<bool> CheckUpdates(CancellationToken cancellationToken)
        {
            var address = GetApplicationUpdatesBaseAddress();
            _applicationUpdater.Initialize(address);

            var updateAvailable = await _applicationUpdater.CheckForUpdates(cancellationToken);
            OnApplicationUpdatesChecked(this, new ApplicationUpdatesCheckedEventArgs(updateAvailable));
            if (updateAvailable)
            {
                var updateSize = await _applicationUpdater.GetUpdateSize(cancellationToken);
                if (!_fileDownloader.HasFreeSpace(_fileSystem.Directory.GetCurrentDirectory(), updateSize!.Value))
                {
                    OnDownloadNoSpaceLeft(this, EventArgs.Empty);
                    return false;
                }

                IProgress<float> progress = _progressFactory.Create<float>((value) => OnApplicationDownloadProgressChanged(this, new ApplicationDownloadProgressChangedEventArgs(Convert.ToInt32(value))));
                var fileName = await _applicationUpdater.GetDownloadPath(cancellationToken);

                if (_fileSystem.File.Exists(fileName))
                {
                    _fileSystem.File.Delete(fileName);
                }

                var updatePath = await _applicationUpdater.Download(progress, cancellationToken);
                if (string.IsNullOrEmpty(updatePath))
                {
                    OnApplicationDownloadError(this, EventArgs.Empty);
                    return false;
                }

                OnApplicationDownloaded(this, EventArgs.Empty);

                return await _applicationUpdater.Install(updatePath);
            }

            return false;
        }

        protected abstract Uri GetApplicationUpdatesBaseAddress();
    }
}
