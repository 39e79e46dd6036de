/*
 * Provides scene data for the session being joined or hosted, taking scene identifiers and the
 * default scene from the session consumer service. It builds each scene's file URL against the
 * current web request. It also reacts to duplicated-scene reports. When one arrives, it backs up
 * the old duplicates, shows the affected file names in a dialog, and then either stops the session
 * or leaves it. Every query logs an error and returns null or an empty result when no session is
 * active.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lorronix.Library.Core.Utilities;
using Lorronix.Library.Dialogs;
using Lorronix.Library.File.Files;
using Lorronix.Library.File.Scenes.Files;
using Lorronix.Library.Services.Scenes.Communication;
using Lorronix.Library.Services.Scenes.Data;
using Lorronix.Library.Services.Scenes.Events;
using Lorronix.Library.Services.Scenes.Validation;
using Lorronix.Library.Sessions.Data;
using Lorronix.Library.Sessions.Services;

namespace Lorronix.Player.Library.Scenes
{
    internal sealed class SessionScenesService : BaseScenesService
    {
        /// <summary>
        /// Source of the active session. All scene lookups read its Session and IsInSession.
        /// </summary>
        private readonly ISessionConsumerService _sessionService;
        /// <summary>
        /// Together with the action context accessor, builds absolute content URLs for scene files.
        /// </summary>
        private readonly IUrlHelperFactory _urlHelperFactory;
        private readonly IActionContextAccessor _actionContextAccessor;

        public SessionScenesService(IActionContextAccessor actionContextAccessor, IBusyDialogService busyDialogService, IDialogService dialogService, IEventAggregator eventAggregator, IFileService fileService, IScenesFileService scenesFileService, ILogger<SessionScenesService> logger, ISessionConsumerService sessionService, IStringLocalizer stringLocalizer, IUrlHelperFactory urlHelperFactory) : base(fileService, scenesFileService, logger)
        {
            _sessionService = sessionService;
            _urlHelperFactory = urlHelperFactory;
            _actionContextAccessor = actionContextAccessor;

            // Passing true keeps a strong reference, so the aggregator holds this handler alive.
            // The async lambda runs as a fire-and-forget action, so the publisher does not wait
            // for the dialogs.
            eventAggregator.GetEvent<DuplicatedScenesEvent>().Subscribe(async (result) =>
            {
                IEnumerable<string> backupPaths = BackupOldDuplicatedScenes(result.Groups);
                // Flattens every scene in every duplicate group into the file name of its metadata
                // name, one per line in the dialog.
                string[] scenesPaths = result.Groups.SelectMany(g => g.Scenes.Select(s => Path.GetFileName(s.SceneMetadata.Name))).ToArray();
                string content = stringLocalizer.GetString("Sessions_DuplicatedSceneIdentifiersContent", string.Join('\n', scenesPaths), string.Join('\n', backupPaths))!;
                await dialogService.ShowPositiveDialog(stringLocalizer.GetString("Sessions_DuplicatedSceneIdentifiersTitle")!, content, stringLocalizer.GetString("General_Ok")!);
                // The owner ends the session for everyone with Stop. Any other participant only
                // leaves it.
                if (_sessionService.IsSessionOwner)
                {
                    await busyDialogService.ShowBusyDialog(async () => await _sessionService.Stop(CancellationToken.None), stringLocalizer.GetString("SessionInfo_StopSession")!, CancellationToken.None);
                }
                else
                {
                    await busyDialogService.ShowBusyDialog(async () => await _sessionService.Leave(CancellationToken.None), stringLocalizer.GetString("Sessions_LeavingSession")!, CancellationToken.None);
                }
            }, true);
        }

        /// <summary>
        /// Returns the identifier of the scene at DefaultSceneIndex. The result is null when Scenes
        /// is null, the entry is null, or no session is active.
        /// </summary>
        protected override Task<string?> GetLobbySceneIdentifier(CancellationToken cancellationToken)
        {
            if (!_sessionService.IsInSession)
            {
                _logger.LogError("Lobby scene cannot be obtained if there is no active session");
                return Task.FromResult<string?>(null);
            }

            SessionData sessionData = _sessionService.Session!;
            return Task.FromResult(sessionData.Scenes?[sessionData.DefaultSceneIndex]?.Identifier);
        }

        /// <summary>
        /// Builds one SceneData per session scene, in session order. It returns an empty list when
        /// Scenes is null.
        /// </summary>
        public override Task<IEnumerable<SceneData>> GetAllScenes(CancellationToken cancellationToken)
        {
            if (!_sessionService.IsInSession)
            {
                _logger.LogError("Scenes cannot be obtained if there is no active session");
                return Task.FromResult(Enumerable.Empty<SceneData>());
            }

            SessionData sessionData = _sessionService.Session!;
            ICollection<SceneData> scenes = new List<SceneData>();
            if (sessionData.Scenes != null)
            {
                foreach (SceneSessionData sessionScene in sessionData.Scenes)
                {
                    scenes.Add(BuildSceneData(sessionScene.Identifier));
                }
            }
            return Task.FromResult<IEnumerable<SceneData>>(scenes);
        }

        /// <summary>
        /// Builds the data from the identifier alone and does not check that the identifier is
        /// among the session's scenes.
        /// </summary>
        public override Task<SceneData?> GetScene(string identifier, CancellationToken cancellationToken)
        {
            if (!_sessionService.IsInSession)
            {
                _logger.LogError("Scene cannot be obtained if there is no active session");
                return Task.FromResult<SceneData?>(null);
            }

            return Task.FromResult<SceneData?>(BuildSceneData(identifier));
        }

        /// <summary>
        /// Gets the scene's relative file path and turns it into an absolute content URL for the
        /// current action context, then path-encodes it. It needs an active ActionContext when
        /// called.
        /// </summary>
        private string FilePathResolver(string sceneIdentifier)
        {
            string relativeFilePath = _scenesFileService.GetFilePath(sceneIdentifier, true);
            return _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext!).AbsoluteContent(relativeFilePath).PathEncode();
        }

        /// <summary>
        /// Marks a scene as default by an ordinal, case-sensitive match against the default scene's
        /// identifier. For example, with DefaultSceneIndex 0 and Scenes[0] "lobby", "Lobby" is not
        /// the default. A negative index throws before any lookup.
        /// </summary>
        private SceneData BuildSceneData(string sceneIdentifier)
        {
            if (_sessionService.Session!.DefaultSceneIndex < 0)
            {
                throw new InvalidOperationException("Session's default scene is not set. DefaultSceneIndex = -1");
            }

            bool isDefaultScene = _sessionService.Session!.Scenes[_sessionService.Session.DefaultSceneIndex].Identifier.Equals(sceneIdentifier, StringComparison.Ordinal);
            Vector3Data defaultScenePosition = s_defaultScenePosition;
            Vector3Data defaultSceneRotation = s_defaultSceneRotation;
            // The resolver is passed as a delegate, so the base class resolves the file URL using
            // this request's context.
            return BuildSceneData(sceneIdentifier, isDefaultScene, FilePathResolver, null!, defaultScenePosition, defaultSceneRotation);
        }
    }
}
