/*
 * Loads the applications and scenes listed in the cloud "applications" directory and lets a
 * derived form choose one application and some of its scenes. ReadContent turns each .zip entry's
 * WebDAV metadata into an application view model, caches its sorted .lorronix scenes in
 * _applicationScenes, and fills Applications. UpdateScenes copies the selected application's
 * cached scenes into _originalItems, and DoSearch filters those into the bound Scenes list.
 * Handlers on each scene in _originalItems move the default flag as scenes are selected or marked
 * default. ReadContent must run before UpdateScenes can find any scenes.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Prism.Regions;
using Lorronix.Applications.Application;
using Lorronix.Applications.Constants;
using Lorronix.Library.Content;
using Lorronix.Library.Content.WebDav;
using WebDavProperty = Lorronix.Library.Content.WebDav.WebDavProperty;

namespace Lorronix.Applications.Wpf.Sessions.ViewModels;

[ExcludeFromCodeCoverage]
public abstract partial class CreateSessionFormBaseViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// Scene lists per application, keyed by the view model objects ReadContent builds; filled
    /// there, read by UpdateScenes, and emptied by OnNavigatedFrom.
    /// </summary>
    private readonly ConcurrentDictionary<SessionApplicationViewModel, IEnumerable<SessionSceneViewModel>> _applicationScenes = new();

    /// <summary>
    /// NotifyCanExecuteChangedFor fires only when the collection object is replaced, not when items
    /// are added or removed, which is why UpdateScenes and OnScenePropertyChanged requery
    /// CreateCommand themselves.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CreateCommand))]
    private ObservableCollection<SessionApplicationViewModel> _applications = [];

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(CreateCommand))]
    private ObservableCollection<SessionSceneViewModel> _scenes = [];

    /// <summary>
    /// Substring filter for scene names, applied by DoSearch; null or empty shows every scene.
    /// </summary>
    [ObservableProperty]
    private string _query;
    protected readonly IApplicationDispatcherService _applicationDispatcherService;
    /// <summary>
    /// The WebDAV properties requested for every entry; the metadata helpers below read only these
    /// keys, and a property absent from the response reads as an empty string.
    /// </summary>
    private static readonly IEnumerable<WebDavProperty> s_propertyNames =
    [
        Metadata.GetLastModifiedProperty,
        Metadata.GetContentLengthProperty,
        Metadata.IdentifierProperty,
        Metadata.NameProperty,
        Metadata.LorronixVersionProperty
    ];
    /// <summary>
    /// Every scene of the selected application before filtering; Scenes holds the filtered subset,
    /// and the scene event handlers are attached to these items, not to Scenes.
    /// </summary>
    private readonly ObservableCollection<SessionSceneViewModel> _originalItems = [];
    private readonly ICloudContentService _cloudContentService;
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Initializes a new instance of the <see cref="CreateSessionFormBaseViewModel"/> class.
    /// </summary>
    protected CreateSessionFormBaseViewModel(IApplicationDispatcherService applicationDispatcherService,
                                             ICloudContentService cloudContentService,
                                             IFileSystem fileSystem)
    {
        _applicationDispatcherService = applicationDispatcherService;
        _cloudContentService = cloudContentService;
        _fileSystem = fileSystem;
    }

    /// <inheritdoc/>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    /// <inheritdoc/>
    public virtual void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Resets the filter and drops the cached scene lists; Applications and Scenes keep their
        // items until ReadContent or UpdateScenes runs again.
        Query = null;
        _applicationScenes.Clear();
    }

    /// <inheritdoc/>
    public virtual void OnNavigatedTo(NavigationContext navigationContext)
    {
    }

    public abstract bool CanCreateSession { get; }

    public abstract SessionApplicationViewModel SelectedApplication { get; set; }

    protected IEnumerable<SessionSceneViewModel> OriginalScenes => _originalItems;

    [RelayCommand]
    private void Search()
    {
        DoSearch();
    }

    private bool CanExecuteCreate()
    {
        return CanCreateSession;
    }

    /// <summary>
    /// The toolkit generates CreateCommand from this method, passing a cancellation token and
    /// disabling the command while CanExecuteCreate returns false.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanExecuteCreate))]
    protected abstract Task Create(CancellationToken cancellationToken);

    protected async Task ReadContent(CancellationToken cancellationToken)
    {
        IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> directoryMetadata =
            await _cloudContentService.ReadDirectoryMetadataAsync("applications", s_propertyNames,
                cancellationToken);
        List<SessionApplicationViewModel> applicationViewModelList = [];

        // With null metadata the loop is skipped, so Applications ends up empty and
        // SelectedApplication is set to null.
        if (directoryMetadata != null)
        {
            // Applications and scenes are told apart only by extension, compared ordinally, so
            // ".ZIP" or ".Lorronix" entries are ignored.
            Dictionary<string, IReadOnlyDictionary<WebDavProperty, string>> applicationFiles =
                directoryMetadata.Where(static f => f.Key.EndsWith(".zip", StringComparison.Ordinal))
                                 .ToDictionary(static f => f.Key, static f => f.Value);
            Dictionary<string, IReadOnlyDictionary<WebDavProperty, string>> sceneFiles =
                directoryMetadata.Where(static f => f.Key.EndsWith(".lorronix", StringComparison.Ordinal))
                                 .ToDictionary(static f => f.Key, static f => f.Value);

            foreach (KeyValuePair<string, IReadOnlyDictionary<WebDavProperty, string>> applicationFile in applicationFiles)
            {
                SessionApplicationViewModel applicationViewModel = GetApplication(applicationFile.Key, applicationFile.Value);

                applicationViewModelList.Add(applicationViewModel);

                // The identifier is joined under the applications directory and the configured
                // separator is turned into '/', so it can be compared with '/'-separated keys; for
                // example, identifier "app1" gives a pattern ending in "app1/", which matches
                // scenes under "app1/" but not under "app10/".
                string applicationDirectoryPath = Path.Combine(Application.Constants.General.ApplicationsDirectoryPath, applicationViewModel.Identifier)
                                                      .Replace(Application.Constants.General.PathSeparator, "/");
                // Both patterns below run with RegexOptions.None, so matching is case-sensitive
                // and '.' or other metacharacters in the identifier act as regex syntax; if a
                // match exceeds its timeout, RegexMatchTimeoutException escapes ReadContent.
                string applicationFileName = Application.Constants.General.ApplicationScenesDirectoryName;
                // A scene belongs to this application if its key contains the application
                // directory and the scenes directory name. The key is used as a regex pattern, and
                // the one-second timeout stops a pathological match from hanging the load.
                Dictionary<string, IReadOnlyDictionary<WebDavProperty, string>> scenes =
                    sceneFiles.Where(s => Regex.IsMatch(s.Key, applicationDirectoryPath + "/", default, TimeSpan.FromSeconds(1)) &&
                                          Regex.IsMatch(s.Key, "/" + applicationFileName + "/", default, TimeSpan.FromSeconds(1)))
                              .ToDictionary(static s => s.Key, static s => s.Value);

                // Stores the scenes sorted by Name with ordinal, case-sensitive comparison; if an
                // equal key is already present, the update delegate keeps the existing list
                // instead of the new one.
                _applicationScenes.AddOrUpdate(applicationViewModel,
                    _ => GetScenes(scenes.Keys, scenes).OrderBy(static s => s.Name, StringComparer.Ordinal).ToArray(),
                    (_, b) => b);
            }
        }

        ObservableCollection<SessionApplicationViewModel> applications = Applications;
        // Sorted ordinally, so "Zeta" comes before "alpha" because uppercase letters have lower
        // code points.
        List<SessionApplicationViewModel> sortedApplications =
        [
            .. applicationViewModelList.OrderBy(static s => s.Name, StringComparer.Ordinal)
        ];
        // Replaces the current collection, so each load lists only the applications it created.
        applications.Clear();
        applications.AddRange(sortedApplications);

        SelectedApplication = Applications.FirstOrDefault();
    }

    /// <summary>
    /// Builds an application view model from one metadata entry; an empty Identifier or Name falls
    /// back to the file name without extension, e.g. a key ending in "/app1.zip" with neither
    /// property gives Identifier and Name "app1" and FileName "app1.zip".
    /// </summary>
    private SessionApplicationViewModel GetApplication(string applicationFile, IReadOnlyDictionary<WebDavProperty, string> applicationMetadata)
    {
        DateTime? applicationFileLastModified = GetFileLastModified(applicationMetadata);
        long? applicationFileSize = GetFileSize(applicationMetadata);
        string applicationIdentifier =
            GetMetadataValue(applicationMetadata, Metadata.IdentifierProperty);

        if (string.IsNullOrEmpty(applicationIdentifier))
        {
            applicationIdentifier = _fileSystem.Path.GetFileNameWithoutExtension(applicationFile);
        }

        string applicationName = GetMetadataValue(applicationMetadata,
            Metadata.NameProperty);

        if (string.IsNullOrEmpty(applicationName))
        {
            applicationName = _fileSystem.Path.GetFileNameWithoutExtension(applicationFile);
        }

        string applicationVersion = GetLorronixShortVersion(applicationMetadata);

        return new SessionApplicationViewModel
        {
            Identifier = applicationIdentifier,
            FileName = _fileSystem.Path.GetFileName(applicationFile),
            Name = applicationName,
            FileLastModified = applicationFileLastModified,
            FileSize = applicationFileSize,
            Version = applicationVersion
        };
    }

    /// <summary>
    /// Builds one scene view model per key with the same fallbacks as GetApplication; each key must
    /// exist in sceneFilesMetadata or the indexer throws KeyNotFoundException, which holds here
    /// because ReadContent passes the keys of that same dictionary.
    /// </summary>
    private List<SessionSceneViewModel> GetScenes(IEnumerable<string> sceneFiles,
        IReadOnlyDictionary<string, IReadOnlyDictionary<WebDavProperty, string>> sceneFilesMetadata)
    {
        List<SessionSceneViewModel> sceneViewModels = [];

        foreach (string sceneFile in sceneFiles)
        {
            IReadOnlyDictionary<WebDavProperty, string> sceneFileMetadata = sceneFilesMetadata[sceneFile];
            DateTime? sceneFileLastModified = GetFileLastModified(sceneFileMetadata);
            long? sceneFileSize = GetFileSize(sceneFileMetadata);
            string sceneIdentifier =
                GetMetadataValue(sceneFileMetadata,
                    Metadata.IdentifierProperty);

            if (string.IsNullOrEmpty(sceneIdentifier))
            {
                sceneIdentifier = _fileSystem.Path.GetFileNameWithoutExtension(sceneFile);
            }

            string sceneName = GetMetadataValue(sceneFileMetadata,
                Metadata.NameProperty);

            if (string.IsNullOrEmpty(sceneName))
            {
                sceneName = _fileSystem.Path.GetFileNameWithoutExtension(sceneFile);
            }

            string sceneVersion = GetLorronixShortVersion(sceneFileMetadata);

            sceneViewModels.Add(new SessionSceneViewModel
            {
                Identifier = sceneIdentifier,
                FileName = _fileSystem.Path.GetFileName(sceneFile),
                Name = sceneName,
                FileLastModified = sceneFileLastModified,
                FileSize = sceneFileSize,
                Version = sceneVersion
            });
        }

        return sceneViewModels;
    }

    private static DateTime? GetFileLastModified(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
    {
        string fileLastModified = GetMetadataValue(fileMetadata, Metadata.GetLastModifiedProperty);
        DateTime? result = null;

        // Parsed with the invariant culture, which matches the protocol's English date text, and
        // converted to UTC; an unparseable or missing value gives null instead of throwing.
        if (DateTime.TryParse(fileLastModified, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal, out DateTime fileLastModifiedDateTime))
        {
            result = fileLastModifiedDateTime;
        }

        return result;
    }

    /// <summary>
    /// Reads the content length; "2048" gives 2048, while an empty, non-numeric or out-of-range
    /// value gives null.
    /// </summary>
    private static long? GetFileSize(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
    {
        string fileSize = GetMetadataValue(fileMetadata, Metadata.GetContentLengthProperty);
        long? result = null;

        if (long.TryParse(fileSize, CultureInfo.InvariantCulture, out long fileSizeNumber))
        {
            result = fileSizeNumber;
        }

        return result;
    }

    private static string GetLorronixShortVersion(IReadOnlyDictionary<WebDavProperty, string> fileMetadata)
    {
        string lorronixVersion = GetMetadataValue(fileMetadata, Metadata.LorronixVersionProperty);

        if (!string.IsNullOrEmpty(lorronixVersion) && Version.TryParse(lorronixVersion, out Version parsedVersion))
        {
            return new StringBuilder().Append(parsedVersion.Major).Append('.').Append(parsedVersion.Minor)
                                      .ToString();
        }

        return lorronixVersion;
    }

    /// <summary>
    /// Returns string.Empty for an absent property, so the callers' IsNullOrEmpty and TryParse
    /// checks treat missing and empty values alike.
    /// </summary>
    private static string GetMetadataValue(IReadOnlyDictionary<WebDavProperty, string> fileMetadata, WebDavProperty webDavProperty)
    {
        return fileMetadata.ContainsKey(webDavProperty) ? fileMetadata[webDavProperty] : string.Empty;
    }

    /// <summary>
    /// Handlers come off the old items before the list is cleared, and the new items have their
    /// flags reset before handlers go on, so the reset does not run the selection rules.
    /// </summary>
    protected void UpdateScenes()
    {
        UnregisterSceneItemChangeEventHandlers();

        _originalItems.Clear();

        // SelectedApplication must not be null, since ConcurrentDictionary.TryGetValue throws
        // ArgumentNullException for a null key; an application with no cached entry leaves the
        // scene list empty.
        if (_applicationScenes.TryGetValue(SelectedApplication, out IEnumerable<SessionSceneViewModel> scenes))
        {
            _originalItems.AddRange(scenes);
            // Cached scenes are the same objects each time the application is chosen, so earlier
            // selections would otherwise reappear.
            ClearScenesSelection();
        }

        DoSearch();
        RegisterSceneItemChangeEventHandlers();
        OnPropertyChanged(nameof(Scenes));
        CreateCommand.NotifyCanExecuteChanged();
    }

    private void ClearScenesSelection()
    {
        foreach (SessionSceneViewModel item in _originalItems)
        {
            item.IsDefault = false;
            item.IsSelected = false;
        }
    }

    private void RegisterSceneItemChangeEventHandlers()
    {
        foreach (SessionSceneViewModel item in _originalItems)
        {
            item.PropertyChanged += OnScenePropertyChanged;
        }
    }

    private void UnregisterSceneItemChangeEventHandlers()
    {
        foreach (SessionSceneViewModel item in _originalItems)
        {
            item.PropertyChanged -= OnScenePropertyChanged;
        }
    }

    /// <summary>
    /// Detaches every handler while the Process methods change IsDefault and IsSelected on other
    /// scenes, so those changes do not re-enter this method; changes to any other property only
    /// refresh Scenes and CreateCommand.
    /// </summary>
    private void OnScenePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        UnregisterSceneItemChangeEventHandlers();

        switch (e.PropertyName)
        {
            case nameof(SessionSceneViewModel.IsDefault):
                ProcessIsDefaultPropertyChanged(sender);
                break;
            case nameof(SessionSceneViewModel.IsSelected):
                ProcessIsSelectedPropertyChanged(sender);
                break;
        }

        RegisterSceneItemChangeEventHandlers();
        OnPropertyChanged(nameof(Scenes));
        CreateCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Makes the sender the only default among all scenes, not just the filtered ones, whether or
    /// not it is selected; because the sender is set to true whatever changed, clearing IsDefault
    /// on a scene directly sets it back to true.
    /// </summary>
    private void ProcessIsDefaultPropertyChanged(object sender)
    {
        foreach (SessionSceneViewModel item in _originalItems)
        {
            item.IsDefault = item == sender;
        }
    }

    /// <summary>
    /// Example: selecting A with nothing else selected makes A default; selecting B leaves A
    /// default; deselecting A clears its default and, with B still selected and no default left,
    /// makes B default. The count covers all scenes, but the fallback default comes only from the
    /// filtered Scenes list.
    /// </summary>
    private void ProcessIsSelectedPropertyChanged(object sender)
    {
        SessionSceneViewModel scene = sender as SessionSceneViewModel;

        if (scene.IsSelected)
        {
            if (_originalItems.Count(static s => s.IsSelected) == 1)
            {
                scene.IsDefault = true;
            }
        }
        else
        {
            scene.IsDefault = false;

            IEnumerable<SessionSceneViewModel> selectedScenes = Scenes.Where(static s => s.IsSelected).ToArray();

            if (selectedScenes.Any())
            {
                if (!selectedScenes.Any(static s => s.IsDefault))
                {
                    selectedScenes.First().IsDefault = true;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds Scenes from _originalItems in their stored order; with a query, it keeps scenes
    /// whose Name contains it ignoring case, so "lab" matches "Main Lab" and "LABS", and scenes
    /// with an empty Name are dropped.
    /// </summary>
    private void DoSearch()
    {
        SessionSceneViewModel[] sceneItems = string.IsNullOrEmpty(Query)
            ? [.. _originalItems]
            : [.. _originalItems.Where(e => !string.IsNullOrEmpty(e.Name) && e.Name.Contains(Query, StringComparison.OrdinalIgnoreCase))];

        Scenes.Clear();
        Scenes.AddRange(sceneItems);
    }
}
