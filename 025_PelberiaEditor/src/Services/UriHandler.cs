/*
 * Turns startup arguments and custom-scheme URIs into editor events. Handle sends a file-path
 * switch or a file URI to HandleFile, which picks an import event by extension. Any other input
 * goes to HandleUri, which base64-decodes strings that are not well formed, checks the scheme and
 * action with IsValidUri, parses the query, and dispatches through HandleAction to one handler per
 * action. Each handler builds an edit reference from query values and raises an event, mostly
 * deferred until the app is initialized. A successful URI also queues a bring-to-front event, and
 * validation errors reach the user through ShowMessageAction when it is set.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Runtime.CompilerServices;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Editor.Infrastructure.Events;
using Constants = Pelberia.Editor.Model.Constants;
using QueryParameters = Pelberia.Client.Communication.Model.Constants.QueryParameters;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Services.Interfaces;
using Serilog;
using Pelberia.Client.Communication.Model;
using Pelberia.Editor.Model;
using Pelberia.Editor.Data.Model;
using LanvaLix.Assets;
using LanvaLix.Editor;
using Pelberia.Editor.Infrastructure.Bralavan;
using Pelberia.Client;
using Pelberia.Data;

namespace Pelberia.Editor.Services
{
	public class UriHandler : IUriHandler
	{
		private readonly IEventManager _eventManager;
		private readonly ICommServiceDataDeserializer _commDataProcessor;
		private readonly IAppConfigurationService _appConfiguration;
		private readonly IUserContext _userContext;
		private readonly IFileSystemHelper _fileSystemHelper;
		/// <summary>
		/// Created lazily by Logger on first use and tagged with the runtime type, so subclasses
		/// log under their own context.
		/// </summary>
		private Serilog.ILogger _logger;
		private readonly ActivePanelManager _panelManager;

		protected Serilog.ILogger Logger
		{
			get { return _logger ?? (_logger = Log.ForContext(GetType())); }
		}

		/// <summary>
		/// Set by the host to display header and message pairs; while it is null, ShowMessage does
		/// nothing.
		/// </summary>
		public Action<(string, string)> ShowMessageAction {get;set;}

		private void ShowMessage(string header, string message)
		{
			ShowMessageAction?.Invoke((header, message));
		}

		public UriHandler(
			IEventManager eventManager,
			ICommServiceDataDeserializer commDataProcessor,
			ActivePanelManager panelManager,
			IAppConfigurationService appConfiguration,
			IUserContext userContext,
			IFileSystemHelper fileSystemHelper)
		{
			_eventManager = eventManager ?? throw new ArgumentNullException(nameof(eventManager));
			_commDataProcessor = commDataProcessor ?? throw new ArgumentNullException(nameof(commDataProcessor));
			_panelManager = panelManager ?? throw new ArgumentNullException(nameof(panelManager));
			_appConfiguration = appConfiguration ?? throw new ArgumentNullException(nameof(appConfiguration));
			_userContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
			_fileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
		}

		/// <summary>
		/// Returns true only when the arguments were recognised and an event was raised; null or
		/// empty input returns false.
		/// </summary>
		public bool Handle(string arguments)
		{
			if (string.IsNullOrEmpty(arguments))
			{
				return false;
			}

			// The switch text is removed wherever it occurs and the remainder is treated as a
			// path, so the switch need not be a prefix.
			if (arguments.Contains(Constants.AppScheme.Switches.FilePath))
			{
				return HandleFile(arguments.Replace(Constants.AppScheme.Switches.FilePath, string.Empty));
			}

			if (Uri.TryCreate(arguments, UriKind.Absolute, out var uri) && uri.IsFile)
			{
				return HandleFile(uri.LocalPath);
			}

			// Handlers can throw, for example NotSupportedException from HandleOpenEdit or a
			// deserialization failure; every such exception is logged here and reported as false.
			try
			{
				return HandleUri(arguments);
			}
			catch (Exception ex)
			{
				Logger.Warning(ex, "Failed to parse Custom URI {Uri}", arguments);
				return false;
			}
		}

		private bool HandleUri(string uriString)
		{
			// Input that is not a well-formed absolute URI is treated as base64 of one, with
			// backslashes turned into slashes before decoding. If decoding fails, the string is
			// kept as it was and TryCreate below decides.
			if (!Uri.IsWellFormedUriString(uriString, UriKind.Absolute))
			{
				try
				{
					uriString = Encoding.UTF8.GetString(Convert.FromBase64String(uriString.Replace('\\', '/')));
				}
				catch (Exception ex)
				{
					Logger.Warning(ex, "Failed to decode start arguments {args}", uriString);
				}
			}

			if (!Uri.TryCreate(uriString, UriKind.Absolute, out var uri))
			{
				return false;
			}

			// An http or https URI fails with an empty error, so it is rejected silently; other
			// failures are both logged and shown to the user.
			if (!IsValidUri(uri, out string error))
			{
				if (!string.IsNullOrEmpty(error))
				{
					Logger.Error(error);
					ShowMessage("Failed to process message", error);
				}
				return false;
			}

			// ParseQueryString decodes percent-escapes; a URI with no query is rejected whatever
			// its action, including the auth redirect.
			var parameters = HttpUtility.ParseQueryString(uri.Query);
			if (parameters == null || parameters.Count == 0)
			{
				Logger.Error("No parameters passed to UriHandler");
				return false;
			}

			// The possibly decoded string is passed on because the auth redirect forwards it
			// whole.
			bool result = HandleAction(uri, parameters, uriString);
			if (result)
			{
				// Queued only on success, so the window is brought forward once the app has
				// initialized.
				_eventManager.RaiseWhenAppInitialized<BringToFrontWindowEvent>();
				return result;
			}
			
			Logger.Warning("Failed to process app scheme {Uri}", uriString);
			
			return result;
		}

		/// <summary>
		/// Actions are tried in a fixed order and the first whose name matches the host or absolute
		/// path wins; false is returned when none match.
		/// </summary>
		private bool HandleAction(Uri uri, System.Collections.Specialized.NameValueCollection parameters, string redirectUriString)
		{
			if (IsAction(uri, Constants.AppScheme.Actions.OpenEdit))
			{
				return HandleOpenEdit(parameters);
			}

			if (IsAction(uri, Constants.AppScheme.Actions.CreateTeamSourceEdit))
			{
				return HandleCreateTeamSourceEdit(parameters);
			}

			if (IsAction(uri, Constants.AppScheme.Actions.AppendAssetToEdit))
			{
				return HandleAppendAssetToEdit(parameters);
			}

			if (IsAction(uri, Constants.AppScheme.Actions.OpenLiveGame))
			{
				return HandleOpenLiveGame(parameters);
			}

			if (IsAction(uri, Constants.AppScheme.Actions.AuthRedirect))
			{
				return HandleAuthRedirect(redirectUriString);
			}

			return false;
		}

		/// <summary>
		/// Precedence is client file, then team-site URL or playlist id, then edit id. With none of
		/// them present, NotSupportedException is thrown, and Handle catches it and returns false.
		/// </summary>
		private bool HandleOpenEdit(System.Collections.Specialized.NameValueCollection parameters)
		{
			if (parameters[Constants.WebQuery.ClientApp.File] != null)
			{
				return HandleClientAppOpenEdit(parameters);
			}

			if (parameters[Constants.WebQuery.TeamSite.Url] != null)
			{
				return HandleTeamSiteOpenEdit(parameters);
			}
			if (parameters[Constants.WebQuery.TeamSite.PlaylistId] != null)
			{
				return HandleTeamSiteOpenEdit(parameters);
			}

			if (parameters[Constants.WebQuery.EditId] != null)
			{
				return HandleOpenEditById(parameters);
			}

			throw new NotSupportedException();
		}

		/// <summary>
		/// Public so a path can be imported directly. Extensions are compared ignoring case, so
		/// .EXT and .ext both match; a missing file or an unknown extension is logged and returns
		/// false.
		/// </summary>
		public bool HandleFile(string filePath)
		{
			if (_fileSystemHelper.FileExists(filePath))
			{
				var fileExt = Path.GetExtension(filePath);
				if (fileExt.Equals(Constants.ExportEdit.EditFileExtension, StringComparison.InvariantCultureIgnoreCase))
				{
					return HandleImportEdit(filePath);
				}
				if (fileExt.Equals(Constants.ExportTaggingTemplate.TaggingTemplateFileExtension, StringComparison.InvariantCultureIgnoreCase) ||
					fileExt.Equals(Constants.ExportTaggingTemplate.ScCodeWindowFileExtension, StringComparison.InvariantCultureIgnoreCase))
				{
					return  HandleImportTaggingTemplate(filePath);
				}
			}
			Logger.Warning("Unable to process {FilePath}", filePath);
			return false;
		}

		/// <summary>
		/// Action names accepted by IsValidUri; they are the same five that HandleAction dispatches
		/// on.
		/// </summary>
		private static readonly IList<string> KnownActions = new[]
		{
			Constants.AppScheme.Actions.OpenEdit,
			Constants.AppScheme.Actions.CreateTeamSourceEdit,
			Constants.AppScheme.Actions.AppendAssetToEdit,
			Constants.AppScheme.Actions.OpenLiveGame,
			Constants.AppScheme.Actions.AuthRedirect
		};

		/// <summary>
		/// Returns true, with a null error, only for the configured custom scheme and a known
		/// action. Scheme and action comparisons ignore case.
		/// </summary>
		private bool IsValidUri(Uri uri, out string error)
		{
			if (string.Compare(uri.Scheme, "https", ignoreCase: true) == 0 ||
				string.Compare(uri.Scheme, "http", ignoreCase: true) == 0)
			{
				error = string.Empty;
				return false;
			}

			if (string.Compare(uri.Scheme, _appConfiguration.CustomUriScheme, ignoreCase: true) != 0)
			{
				error =
					$"Invalid URI scheme. Expected {_appConfiguration.CustomUriScheme} received {uri.Scheme}";
				return false;
			}

			// The action may appear as the host or as the absolute path; the error message reports
			// only the host.
			if (!KnownActions.Any(action =>
					string.Compare(action, uri.Host, ignoreCase: true) == 0 ||
					string.Compare(action, uri.AbsolutePath, ignoreCase: true) == 0))
			{
				error =
					$"Invalid URI scheme. Action {uri.Host} is not recognized";
				return false;
			}

			error = null;
			return true;
		}

		/// <summary>
		/// Uses the same host-or-path rule as IsValidUri, so a validated URI matches at least one
		/// branch in HandleAction.
		/// </summary>
		private bool IsAction(Uri uri, string action)
		{
			return string.Compare(uri.Host, action, ignoreCase: true) == 0 ||
				   string.Compare(uri.AbsolutePath, action, ignoreCase: true) == 0;
		}

		private bool HandleTeamSiteOpenEdit(System.Collections.Specialized.NameValueCollection parameters)
		{
			//For match games only
			var isNewMatchOpen = false;
			// A numeric value selects the new-match mode when it is nonzero: 1 gives true and 0
			// gives false. A missing or non-numeric value leaves false.
			if (int.TryParse(parameters[Constants.WebQuery.TeamSite.IsFullGame], out var isFullGameNum))
			{
				isNewMatchOpen = Convert.ToBoolean(isFullGameNum);
			}

			// A missing or unparseable max clips or profile stays 0. Profile is read from only the
			// last character of its value, so 12 yields 2, and an empty value yields 0.
			int.TryParse(parameters[Constants.WebQuery.TeamSite.MaxClips], out var maxClips);
			uint.TryParse(parameters[Constants.WebQuery.TeamSite.Profile]?.LastOrDefault().ToString(), out var profile);
			var title = parameters[Constants.WebQuery.TeamSite.Title];
			if (string.IsNullOrEmpty(title))
            {
				title = "Web Edit";
            }

			// The playlist is transient and always opened with ForceOpen and Overwrite, plus
			// either IsNewMatch or CreateNew.
			var playlistReference = new TeamSitePlaylistReference
            {
				Title = title,
				MaxClipCount = maxClips,
				Profile = profile,
				PlaylistType = new PlaylistType(
					isTransient: true,
					openingModes: PlaylistOpeningModes.ForceOpen | PlaylistOpeningModes.Overwrite | (isNewMatchOpen ? PlaylistOpeningModes.IsNewMatch : PlaylistOpeningModes.CreateNew)),
				PlaylistId = parameters[Constants.WebQuery.TeamSite.PlaylistId],
				PlaylistOrder = GetPlaylistOrder(parameters)
			};

			_eventManager.RaiseWhenAppInitialized<OpenEditEvent, OpenEditEventArgs>(
						new OpenEditEventArgs(editRef: playlistReference));

			return true;
		}

		private int GetPlaylistOrder(System.Collections.Specialized.NameValueCollection parameters)
		{
			// Returned when the order parameter is missing or not an integer.
			const int Default = 4;

			if (int.TryParse(parameters[Constants.WebQuery.TeamSite.PlaylistOrder], out var order))
			{
				return order;
			}
			return Default;
		}

		private bool HandleOpenEditById(System.Collections.Specialized.NameValueCollection parameters)
		{
			// Opens an existing edit by id in a new window; the id's presence was already tested
			// by HandleOpenEdit.
			var editByIdReference = new EditNetworkReference()
			{
				EditId = parameters[Constants.WebQuery.EditId],
				PlaylistType = new PlaylistType(openingModes: PlaylistOpeningModes.OpenExisting)
			};

			_eventManager.RaiseWhenAppInitialized<OpenEditEvent, OpenEditEventArgs>(
						new OpenEditEventArgs(editRef: editByIdReference, placement: PanelPlacement.OpenInNewWindow));

			return true;
		}

		private bool HandleCreateTeamSourceEdit(System.Collections.Specialized.NameValueCollection parameters)
		{
			var assetId = parameters[QueryParameters.AssetId];
			var recordingSourceName = parameters[QueryParameters.RecordingSource];
			var assetTitle = parameters[QueryParameters.AssetTitle];
			var sportId = parameters[QueryParameters.AssetSportId];
			var autoPlay = bool.TryParse(parameters[QueryParameters.AssetAutoPlay], out var autoPlayParam) && autoPlayParam;
			var expectedAppDataFolderPath = parameters[QueryParameters.ExpectedAppDataFolder];

			// Enum.TryParse is case-sensitive here and also accepts numeric strings. A null or
			// unknown source ends the handler with false before any event is raised.
			if (!Enum.TryParse(recordingSourceName, out RecordingSource recordingSource))
			{
				Logger.Error("Unrecognized Recording Source: " + recordingSourceName);
				return false;
			}

			// Folder validation is queued only when the caller supplied an expected app-data
			// folder.
			if (!string.IsNullOrEmpty(expectedAppDataFolderPath))
			{
				_eventManager.RaiseWhenAppInitialized<ValidateAppDataFolderEvent, ValidateAppDataFolderEventArgs>(
					new ValidateAppDataFolderEventArgs(expectedAppDataFolderPath));
			}

			var editReference = new TeamSourceEditReference
			{
				SportId = sportId,
				Title = assetTitle,
				AssetIds = new[] {assetId},
				RecordingSource = recordingSource,
				PlaylistType = new TeamSourceEditPlaylistType(
					recordingSource,
					false,
					false,
					PlaylistOpeningModes.OpenExisting),
			};

			// With autoplay on, the player is closed at once through Raise rather than deferred,
			// and only then is the open queued.
			if (autoPlay)
			{
				_eventManager.Raise<MediaPlayerSyncedActionEvent, MediaPlayerActionEventArgs>(
					MediaPlayerActionEvent.Close
				);
			}

			_eventManager.RaiseWhenAppInitialized<OpenEditEvent, OpenEditEventArgs>(
				new OpenEditEventArgs(
					editRef: editReference, editFilterRef: new TeamSourceEditFilterReference(mediaTitle: assetTitle) {AutoPlay = autoPlay}));

			return true;
		}

		private bool HandleAppendAssetToEdit(System.Collections.Specialized.NameValueCollection parameters)
		{
			var assetId = parameters[QueryParameters.AssetId];
			var assetTitle = parameters[QueryParameters.AssetTitle];
			var editId = parameters[Constants.WebQuery.EditId];
			var expectedAppDataFolderPath = parameters[QueryParameters.ExpectedAppDataFolder];

			if (!string.IsNullOrEmpty(expectedAppDataFolderPath))
			{
				_eventManager.RaiseWhenAppInitialized<ValidateAppDataFolderEvent, ValidateAppDataFolderEventArgs>(
					new ValidateAppDataFolderEventArgs(expectedAppDataFolderPath));
			}

			// Unlike team-source creation, this handler always closes the player.
			_eventManager.Raise<MediaPlayerSyncedActionEvent, MediaPlayerActionEventArgs>(
				MediaPlayerActionEvent.Close
			);

			// If the edit is already open, the asset is published straight to it. Otherwise the
			// edit is opened by id with the asset attached and autoplay on.
			if (_panelManager.HasActiveEdit(editId))
			{
				_eventManager.GetEvent<AppendMediaToEditEvent>().Publish(new AppendMediaToEditEventArgs
				{
					EditId = editId,
					AssetId = assetId,
					AssetTitle = assetTitle
				});
			}
			else
			{
				var appendReference = new EditAppendAssetReference()
				{
					EditId = editId,
					AssetId = assetId,
					PlaylistType = new PlaylistType(openingModes: PlaylistOpeningModes.OpenExisting)
				};
				_eventManager.RaiseWhenAppInitialized<OpenEditEvent, OpenEditEventArgs>(
					new OpenEditEventArgs(
						editRef: appendReference,
						editFilterRef: new TeamSourceEditFilterReference(mediaTitle: assetTitle) {AutoPlay = true}));
            }

            return true;
		}

		private bool HandleOpenLiveGame(System.Collections.Specialized.NameValueCollection parameters)
		{
			var gameId = parameters[QueryParameters.GameId];
			var title = parameters[QueryParameters.Title];

			_eventManager.Raise<MediaPlayerSyncedActionEvent, MediaPlayerActionEventArgs>(
				MediaPlayerActionEvent.Close
			);

			// IsFakeP1Game is true only for the exact value 1; any other value, or no value, gives
			// false.
			var openLiveGameReference = new EditOpenLiveGameReference()
			{
				GameId = gameId,
				Title = title,
				PlaylistType = new PlaylistType(openingModes: PlaylistOpeningModes.OpenLiveMatchFromClientApp),
				IsFakeP1Game = parameters[QueryParameters.IsFakeP1Game] == "1"
            };

			_eventManager.RaiseWhenAppInitialized<OpenEditEvent, OpenEditEventArgs>(
					new OpenEditEventArgs(
						editRef: openLiveGameReference,
						editFilterRef: new OpenLiveGameFilterReference(),
						placement: PanelPlacement.OpenInNewWindow));

			return true;
		}

		/// <summary>
		/// The file parameter is handed to the comm deserializer, and any exception it throws
		/// propagates to Handle, which logs it and returns false.
		/// </summary>
		private bool HandleClientAppOpenEdit(System.Collections.Specialized.NameValueCollection parameters)
		{
			var fileName = parameters[Constants.WebQuery.ClientApp.File];

			var edit = _commDataProcessor.Deserialize(fileName);
			var editReference = new EditActiveReference
			{
				Edit = new CustomerEditState(edit.Edit),
				PlaylistType = new PlaylistType(openingModes: PlaylistOpeningModes.OpenExisting),
				Title = edit.Edit.Title
			};

			// Clip handling runs only when the edit carries at least one clip.
			if (edit.Clips !=null && edit.Clips.Any())
			{
				// When the edit has no media sources of its own, they are rebuilt from its clips,
				// keeping only file-type sources and removing duplicates with MediaSourceComparer.
				if (editReference.Edit.Data.MediaSources == null || !editReference.Edit.Data.MediaSources.Any())
				{
					editReference.Edit.Data.MediaSources =
						edit.Clips
							.Where(c => c.MediaSources != null && c.MediaSources.Any())
							.SelectMany(c => c.MediaSources)
							.Where(ms => ms.SourceType == MediaSourceType.File)
							.Distinct(new MediaSourceComparer()).ToList();
				}

				// Select is deferred, so these wrappers are built only when Clips is enumerated.
				editReference.Clips = edit.Clips.Select(c => new CustomerClipState(new EditorClip()
				{
					CustomerClip = c,
					Angles = c.GetAnglesFromMediaSources(),
                    MediaSources = c.MediaSources?.ToList()
				}));

				IEnumerable<ClipTimings> clipTimings = edit.Clips.Select(c => c.Timings);
				// Negative timing values are clamped to zero in place, so StartIn -40 becomes 0
				// while 120 stays 120; null timings are skipped.
				Func<int, int> posMin = (int p) => p > 0 ? p : 0;

				foreach (var time in clipTimings)
				{
					if (time != null)
					{
						time.StartIn = posMin(time.StartIn);
						time.StartOut = posMin(time.StartOut);
						time.TrimIn = posMin(time.TrimIn);
						time.TrimOut = posMin(time.TrimOut);
                    }

				}

			}

			// The client-app edit always opens in a new window, whether or not it has clips.
			_eventManager.RaiseWhenAppInitialized<OpenEditEvent, OpenEditEventArgs>(
			new OpenEditEventArgs(editRef: editReference, placement: PanelPlacement.OpenInNewWindow));
			return true;
		}

		/// <summary>
		/// Only queues the import with its path and reports success; the file is not read here.
		/// </summary>
		private bool HandleImportEdit(string fileName)
		{
			_eventManager.RaiseWhenAppInitialized<ImportEditEvent, ImportEditEventArgs>(
				new ImportEditEventArgs(filePath: fileName));
			return true;
		}

		private bool HandleImportTaggingTemplate(string fileName)
		{
			_eventManager.RaiseWhenAppInitialized<ImportTaggingTemplateEvent, ImportTaggingTemplateEventArgs>(
				new ImportTaggingTemplateEventArgs(filePath: fileName));
			return true;
		}

		/// <summary>
		/// Raised at once rather than deferred until initialization, and it carries the full URI
		/// string, query included.
		/// </summary>
		private bool HandleAuthRedirect(string uriString)
		{
			_eventManager.Raise<AuthRedirectEvent, AuthRedirectEventArgs>(new AuthRedirectEventArgs(uriString));
			return true;
		}
	}
}
