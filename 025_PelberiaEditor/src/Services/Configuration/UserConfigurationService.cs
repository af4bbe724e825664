/*
 * Loads and saves the signed-in user's editor settings as named application-data records, one
 * record per OptionsLists key. When the user context raises Loaded, Load runs on a thread-pool
 * task. It sets button defaults by sport, then runs every section loader at once. Each loader
 * reads its record through GetUserData and, when one is found, caches the entity in _storageData
 * and sets that section on Options.Current. Load then runs internal interventions and raises its
 * events. The Save methods compare each current section with its cached entity and write only what
 * differs, one write at a time, through the semaphore.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Services.Configuration.Migrations;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Controls;
using System.Runtime.CompilerServices;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Infrastructure.Telemetry;
using System.Diagnostics;

namespace Pelberia.Editor.Services.Configuration
{
    /// <summary>
    /// Holds the last loaded or saved entity for each settings key and uses it to decide whether a
    /// section needs writing at all.
    /// </summary>
    public class UserConfigurationService : DataServiceBase, IUserConfigurationService
    {
        private readonly IAppActionService _appActionService;
        private readonly IScopeAccessProvider _scopeAccess;
        private readonly IInternalInterventionsProcessor _internalInterventionsProcessor;
        /// <summary>
        /// Used only after loading, to get every registered IInternalIntervention.
        /// </summary>
        private readonly IDependencyInjectionContainer _diContainer;
        /// <summary>
        /// Initial count 1 and maximum 1, so it works as an async lock: SaveUserData lets one
        /// storage write run at a time.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _saving = new(1, 1);

        public IOptionsProvider Options { get; }

        public IUserContext User { get; }

        public event EventHandler Loaded;

        /// <summary>
        /// True when the user's default sport is baseball or softball, and Load then picks the
        /// baseball button defaults.
        /// </summary>
        private bool IsBaseballBasedSport => User.Current.DefaultSport.IsBaseball() || User.Current.DefaultSport.IsSoftball();

        /// <summary>
        /// Keyed by OptionsLists name. Values are object, so entities of different
        /// StorageEntity&lt;T&gt; types can share one map. Readers cast back with as, and a key
        /// holding another type reads as no cached entity. Being concurrent matters because the
        /// loaders and savers run in parallel and write it from several threads.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _storageData = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Passed as the default layout when LoadAppActions migrates the stored hotkey list.
        /// </summary>
        public AppActionLayout DefaultAppActions { get; } = new SynergyLayout();

        public UserConfigurationService(IEventManager eventsManager, IDataProvider dataProvider, IDataAggregator dataAggregator, IOptionsProvider optionsProvider, IUserContext user, IAppActionService appActionService, IScopeAccessProvider scopeAccess, IInternalInterventionsProcessor internalInterventionsProcessor, IDependencyInjectionContainer diContainer)
            : base(eventsManager, dataProvider, dataAggregator)
        {
            _appActionService = appActionService ?? throw new ArgumentNullException(nameof(appActionService));
            _scopeAccess = scopeAccess ?? throw new ArgumentNullException(nameof(scopeAccess));
            User = user;
            Options = optionsProvider;
            _internalInterventionsProcessor = internalInterventionsProcessor ?? throw new ArgumentNullException(nameof(internalInterventionsProcessor));
            _diContainer = diContainer;

            // Fixed bindings registered once, here, into SystemActions and apart from the user's
            // own hotkeys. The arrow keys and editing commands map to their system keys,
            // ButtonAction1..12 to F1..F12 (ButtonAction5 is F5) and SetGrade0..9 to the digit
            // keys D0..D9.
            var systemActions = new List<AppAction>
            {
                new AppAction(ActionKeys.MoveUp, SystemHotKeys.MoveUp, default),
                new AppAction(ActionKeys.MoveDown, SystemHotKeys.MoveDown, default),
                new AppAction(ActionKeys.MoveLeft, SystemHotKeys.MoveLeft, default),
                new AppAction(ActionKeys.MoveRight, SystemHotKeys.MoveRight, default),

                new AppAction(ActionKeys.Cut, SystemHotKeys.Cut, default),
                new AppAction(ActionKeys.Copy, SystemHotKeys.Copy, default),
                new AppAction(ActionKeys.Paste, SystemHotKeys.Paste, default),
                new AppAction(ActionKeys.Undo, SystemHotKeys.Undo, default),
                new AppAction(ActionKeys.Redo, SystemHotKeys.Redo, default),
                new AppAction(ActionKeys.SelectAll, SystemHotKeys.SelectAll, default),
                new AppAction(ActionKeys.Duplicate, SystemHotKeys.Duplicate, default),

                new AppAction(ActionKeys.ButtonAction1, SystemHotKeys.F1, default),
                new AppAction(ActionKeys.ButtonAction2, SystemHotKeys.F2, default),
                new AppAction(ActionKeys.ButtonAction3, SystemHotKeys.F3, default),
                new AppAction(ActionKeys.ButtonAction4, SystemHotKeys.F4, default),
                new AppAction(ActionKeys.ButtonAction5, SystemHotKeys.F5, default),
                new AppAction(ActionKeys.ButtonAction6, SystemHotKeys.F6, default),
                new AppAction(ActionKeys.ButtonAction7, SystemHotKeys.F7, default),
                new AppAction(ActionKeys.ButtonAction8, SystemHotKeys.F8, default),
                new AppAction(ActionKeys.ButtonAction9, SystemHotKeys.F9, default),
                new AppAction(ActionKeys.ButtonAction10, SystemHotKeys.F10, default),
                new AppAction(ActionKeys.ButtonAction11, SystemHotKeys.F11, default),
                new AppAction(ActionKeys.ButtonAction12, SystemHotKeys.F12, default),

                new AppAction(ActionKeys.SetGrade0, SystemHotKeys.D0, default),
                new AppAction(ActionKeys.SetGrade1, SystemHotKeys.D1, default),
                new AppAction(ActionKeys.SetGrade2, SystemHotKeys.D2, default),
                new AppAction(ActionKeys.SetGrade3, SystemHotKeys.D3, default),
                new AppAction(ActionKeys.SetGrade4, SystemHotKeys.D4, default),
                new AppAction(ActionKeys.SetGrade5, SystemHotKeys.D5, default),
                new AppAction(ActionKeys.SetGrade6, SystemHotKeys.D6, default),
                new AppAction(ActionKeys.SetGrade7, SystemHotKeys.D7, default),
                new AppAction(ActionKeys.SetGrade8, SystemHotKeys.D8, default),
                new AppAction(ActionKeys.SetGrade9, SystemHotKeys.D9, default),

            };

            _appActionService.SystemActions.AddOrUpdate(systemActions);
            // Loading is driven by the user context: each time it raises Loaded, the settings are
            // read again. Dispose detaches this handler.
            this.User.Loaded += this.OnUserOnLoaded;
        }

        private void OnUserOnLoaded()
        {
            // make sure this doesnt block
            Task.Run(async () =>
            {
                // Runs on a thread-pool task so the user context's Loaded raiser does not wait for
                // the storage reads. Nothing awaits this task.
                await this.Load();
            });
        }

        protected override void Dispose(bool disposing)
        {
            this.User.Loaded -= this.OnUserOnLoaded;
            base.Dispose(disposing);
        }

        public virtual async Task Load()
        {
            // A telemetry activity is started only for an authenticated user. With no user, or one
            // not signed in, activity is null and every later activity?. call is skipped.
            using var activity = User is { IsAuthenticated: true } ? OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Infrastructure.ConfigLoad) : null;
            try
            {
                // Button defaults are set before the concurrent loaders run, so any section a
                // loader assigns onto Options.Current is set after these defaults.
                if (IsBaseballBasedSport)
                {
                    Options.Current.LoadDefaultBaseballButtonsOperations();
                }
                else
                {
                    Options.Current.LoadDefaultSportsButtonsOperations();
                }

                // All section loaders run at once. Each writes its own _storageData key and its
                // own Options.Current section. A section with no stored record keeps its current
                // value, except the search panel filter, which is reset to defaults.
                await Task.WhenAll(
                    LoadAppActions(),
                    LoadBackForwardOperations(),
                    LoadPlaybackOptions(),
                    LoadViewOptions(),
                    LoadTextOverlayOptions(),
                    LoadTaggingOptions(),
                    LoadControlPanelOptions(),
                    LoadTimelinePanelOptions(),
                    LoadSlidesOptions(),
                    LoadPersistentFilterOperatorOptions(),
                    LoadImportOptions(),
                    LoadExportOptions(),
                    LoadLivePreviewPlayerOptions(),
                    LoadCustomActionKeyOptions(),
                    LoadSacsOptions(),
                    LoadInternalInterventionsOptions(),
                    LoadUnseenEditsOptions(),
                    LoadGridSortOptions(),
                    LoadCustomColorsOptions(),
                    LoadSearchPanelFilterOptions(),
                    LoadGeneralOptions()).ConfigureAwait(false);

                // Runs only after every section has loaded, so the interventions processor, given
                // this service, works against the loaded options.
                await ProcessInternalInterventions();

                // Read after LoadGeneralOptions has finished, so the tag reflects the stored
                // general options when they exist.
                var legacyCaching = Options.Current.GeneralOptions.LegacyCaching;
                activity?.SetTag(Keys.Properties.OptionsLegacyCaching, legacyCaching);

                this.Loaded?.Invoke(this, EventArgs.Empty);
                // Raised with true here and with false from Save, so listeners can tell a full
                // load from a save.
                EventsManager.Raise<ApplicationOptionsChangedEvent, ApplicationOptionsChangedEventArgs>(new ApplicationOptionsChangedEventArgs(true));

                activity?.SetStatus(ActivityStatusCode.Ok);
            }
            catch (Exception e)
            {
                // GetUserData swallows read failures itself, so what reaches here comes from the
                // other steps, such as migration, interventions or event handlers. It is recorded
                // on the activity and rethrown to the caller.
                activity?.EnrichFromException(e);
                throw;
            }
        }

        private async Task ProcessInternalInterventions()
        {
            // Init, then Setup with the interventions, then processing: the processor gets this
            // service before it receives the list it will run.
            _internalInterventionsProcessor.Init(this);
            var interventions = _diContainer.GetServices<IInternalIntervention>();

            _internalInterventionsProcessor.Setup(interventions);
            await _internalInterventionsProcessor.ProcessInternalInterventions();
        }

        public async Task Save(bool raiseEvent = true)
        {
            // Checked once here for the whole batch. Each section saver checks again because most
            // of them are also public and can be called alone.
            if (!this.ValidateUserBeforeSave())
            {
                return;
            }

            // Task.Run moves the savers' synchronous work (user checks, list building,
            // comparisons) off the caller's thread. Sections run in parallel, but their storage
            // writes are still serialised by SaveUserData.
            await Task.Run(() => Task.WhenAll(
                this.SaveAppActions(),
                this.SaveBackForwardOperations(),
                this.SavePlaybackOptions(),
                this.SaveViewOptions(),
                this.SaveTextOverlayOptions(),
                this.SaveTaggingOptions(),
                this.SaveControlPanelOptions(),
                this.SaveTimelinePanelOptions(),
                this.SaveSlidesOptions(),
                this.SavePersistentFilterOperatorOptions(),
                this.SaveImportOptions(),
                this.SaveExportOptions(),
                this.SaveLivePreviewPlayerOptions(),
                this.SaveCustomActionKeyOptions(),
                this.SaveSacsOptions(),
                this.SaveInternalInterventionsOptions(),
                this.SaveUnseenEditsOptions(),
                this.SaveGridSortOptions(),
                this.SaveCustomColorsOptions(),
                this.SaveSearchPanelFilterOptions(),
                this.SaveGeneralOptions())!);

            // Callers can pass false to save without raising ApplicationOptionsChangedEvent.
            if (raiseEvent)
            {
                EventsManager.Raise<ApplicationOptionsChangedEvent, ApplicationOptionsChangedEventArgs>(new ApplicationOptionsChangedEventArgs(false));
            }
        }

        public async Task LoadAppActions()
        {
            // Hotkeys are read in the OldV1 list format, ignoring JSON errors, and Migrate takes
            // the default layout. Unlike the other sections, the result is cached and applied with
            // no IsEmpty check.
            var appActionEntity = (await this.GetUserData<List<AppAction.OldV1>>(OptionsLists.HotKeys, true)).Migrate(this.DefaultAppActions.ToList());
            _storageData[OptionsLists.HotKeys] = appActionEntity;

            // The migrated actions go into the shared action service, and HotKeysUpdatedEvent then
            // tells listeners to read them again.
            _appActionService.Actions.AddOrUpdate(appActionEntity.Data);

            EventsManager.GetEvent<HotKeysUpdatedEvent>().Publish(System.EventArgs.Empty);
        }

        private async Task LoadBackForwardOperations()
        {
            var backForwardOperationsEntity = await this.GetUserData<List<BackForwardOperation>>(OptionsLists.BackForwardOperations);

            if (!backForwardOperationsEntity.IsEmpty)
            {
                // An empty result leaves both the cache and the current navigation operations
                // untouched.
                _storageData[OptionsLists.BackForwardOperations] = backForwardOperationsEntity;
            }

            if (!backForwardOperationsEntity.IsEmpty)
            {
                this.Options.Current.SetBackForwardNavigationOperationsList(backForwardOperationsEntity.Data);
            }
        }

        private async Task LoadPlaybackOptions()
        {
            var playbackEntity = await this.GetUserData<PlaybackOptions>(OptionsLists.Playback);

            if (playbackEntity.IsEmpty)
            {
                return;
            }

            // The quality cap is applied before the entity is cached, so the cached entity already
            // holds the capped value. For example, a stored quality above Medium for a user
            // without the HighQualityVideo scope is cached and applied as Medium.
            EnsureVideoQualityPermission(playbackEntity);

            _storageData[OptionsLists.Playback] = playbackEntity;

            var playbackOptions = playbackEntity.Data;
            // MigrateIfNeeded runs on the loaded object before it becomes the live
            // PlaybackOptions. View, TextOverlay and General are handled the same way.
            playbackOptions.MigrateIfNeeded();

            Options.Current.PlaybackOptions = playbackOptions;
        }

        private void EnsureVideoQualityPermission(StorageEntity<PlaybackOptions> playbackEntity)
        {
            // make sure that if user does not have permission for HQ Video that this stays at normal
            if (!_scopeAccess.HighQualityVideo && playbackEntity.Data.VideoQuality > EditorVideoQuality.Medium)
            {
                playbackEntity.Data.VideoQuality = EditorVideoQuality.Medium;
            }
        }

        private async Task LoadViewOptions()
        {
            var viewEntity = await this.GetUserData<ViewOptions>(OptionsLists.View);

            if (viewEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.View] = viewEntity;

            var viewOptions = viewEntity.Data;
            viewOptions.MigrateIfNeeded();

            Options.Current.ViewOptions = viewOptions;
        }

        private async Task LoadControlPanelOptions()
        {
            var controlPanelEntity = await this.GetUserData<ControlPanelOptions>(OptionsLists.ControlPanel);

            if (controlPanelEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.ControlPanel] = controlPanelEntity;

            Options.Current.ControlPanelOptions = controlPanelEntity.Data;
        }

        private async Task LoadTextOverlayOptions()
        {
            var textOverlayEntity = await this.GetUserData<TextOverlayOptions>(OptionsLists.TextOverlay);

            if (textOverlayEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.TextOverlay] = textOverlayEntity;

            var textOverlayOptions = textOverlayEntity.Data;
            textOverlayOptions.MigrateIfNeeded();

            Options.Current.TextOverlayOptions = textOverlayOptions;
        }

        private async Task LoadTaggingOptions()
        {
            var taggingEntity = await this.GetUserData<TaggingOptions>(OptionsLists.Tagging);

            if (taggingEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.Tagging] = taggingEntity;

            Options.Current.TaggingOptions = taggingEntity.Data;
        }

        private async Task LoadSlidesOptions()
        {
            // Slide options are read with JSON errors ignored, which only the hotkeys share.
            var slidesEntity = await this.GetUserData<SlideOptions>(OptionsLists.Slides, true);

            if (slidesEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.Slides] = slidesEntity;

            Options.Current.SlideOptions = slidesEntity.Data;
        }

        private async Task LoadPersistentFilterOperatorOptions()
        {
            var filterOperatorsEntity = await this.GetUserData<List<FilterOperator>>(OptionsLists.PersistentFilterOperator);

            if (filterOperatorsEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.PersistentFilterOperator] = filterOperatorsEntity;
            if (Options.Current.FilterOperatorOptions != null)
            {
                // Detaching from the outgoing options object before replacing it, and attaching to
                // the new one, leaves one handler per object, so repeated loads do not stack save
                // handlers.
                Options.Current.FilterOperatorOptions.FilterOperatorOptionChanged -= this.FilterOperatorOptionsOnFilterIsOrChanged;
            }
            // With the handler attached, every change to a persistent filter operator triggers
            // SavePersistentFilterOperatorOptions without the caller asking.
            Options.Current.FilterOperatorOptions = PersistentFilterOperatorOptions.CreateFrom(filterOperatorsEntity.Data);
            if (Options.Current.FilterOperatorOptions != null)
            {
                Options.Current.FilterOperatorOptions.FilterOperatorOptionChanged += this.FilterOperatorOptionsOnFilterIsOrChanged;
            }
        }

        /// <summary>
        /// Event handlers must return void, so this is async void. An exception leaving it could
        /// not be awaited by the raiser, which is why the save failure is caught and logged here
        /// instead.
        /// </summary>
        private async void FilterOperatorOptionsOnFilterIsOrChanged(object sender, FilterOperatorOptionChangedEventArgs e)
        {
            try
            {
                await SavePersistentFilterOperatorOptions().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Logger.Warning(ex, "Failed to save persistent filter operator options");
            }
        }

        private async Task LoadImportOptions()
        {
            var importExportEntity = await this.GetUserData<ImportOptions>(OptionsLists.Import);

            if (importExportEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.Import] = importExportEntity;

            Options.Current.ImportOptions = importExportEntity.Data;
        }

        private async Task LoadExportOptions()
        {
            var importExportEntity = await this.GetUserData<ExportOptions>(OptionsLists.Export);

            if (importExportEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.Export] = importExportEntity;

            Options.Current.ExportOptions = importExportEntity.Data;
        }

        private async Task LoadLivePreviewPlayerOptions()
        {
            var livePlayerEntity = await this.GetUserData<LivePreviewPlayerOptions>(OptionsLists.LivePreviewPlayer);

            if (livePlayerEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.LivePreviewPlayer] = livePlayerEntity;

            Options.Current.LivePreviewPlayerOptions = livePlayerEntity.Data;
        }

        private async Task LoadInternalInterventionsOptions()
        {
            var internalInterventionsOptions = await this.GetUserData<InternalInterventionsOptions>(OptionsLists.InternalInterventions);

            if (internalInterventionsOptions.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.InternalInterventions] = internalInterventionsOptions;

            Options.Current.InternalInterventionsOptions = internalInterventionsOptions.Data;
        }

        private async Task LoadCustomActionKeyOptions()
        {
            var customActionKeyEntity = await this.GetUserData<CustomActionKeyOptions>(OptionsLists.CustomActionKey);

            if (customActionKeyEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.CustomActionKey] = customActionKeyEntity;

            Options.Current.CustomActionKeyOptions = customActionKeyEntity.Data;
        }

        private async Task LoadGeneralOptions()
        {
            var generalOptionsEntity = await this.GetUserData<GeneralOptions>(OptionsLists.General);

            if (generalOptionsEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.General] = generalOptionsEntity;

            var generalOptions = generalOptionsEntity.Data;
            generalOptions.MigrateIfNeeded();

            Options.Current.GeneralOptions = generalOptions;
            // Raised after GeneralOptions is replaced, so listeners read the newly loaded general
            // options.
            Options.Current.RaiseForceOfflineChanged();
        }

        private async Task LoadTimelinePanelOptions()
        {
            var entity = await this.GetUserData<TimelinePanelOptions>(OptionsLists.TimelinePanel);

            if (entity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.TimelinePanel] = entity;

            Options.Current.TimelinePanelOptions = entity.Data;
        }

        private async Task LoadSacsOptions()
        {
            var sacsEntity = await this.GetUserData<SacsOptions>(OptionsLists.Sacs);

            if (sacsEntity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.Sacs] = sacsEntity;

            Options.Current.SacsOptions = sacsEntity.Data;
        }

        private async Task LoadUnseenEditsOptions()
        {
            var entity = await this.GetUserData<UnseenEditsOptions>(OptionsLists.UnseenEdits);
            if (entity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.UnseenEdits] = entity;

            Options.Current.UnseenEditsOptions = entity.Data;
        }

        private async Task LoadGridSortOptions()
        {
            var entity = await this.GetUserData<GridSortOptions>(OptionsLists.GridSort);

            if (entity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.GridSort] = entity;

            Options.Current.GridSortOptions = entity.Data;
        }

        private async Task LoadCustomColorsOptions()
        {
            var entity = await this.GetUserData<CustomColorsOptions>(OptionsLists.CustomColors);

            if (entity.IsEmpty)
            {
                return;
            }

            _storageData[OptionsLists.CustomColors] = entity;

            // A record can exist with null Data. In that case NewWithDefaults is used. Clone means
            // Options.Current gets the Clone result, not entity.Data itself, and its colors are
            // normalised before use.
            var options = (CustomColorsOptions)(entity.Data ?? CustomColorsOptions.NewWithDefaults()).Clone();
            options.Colors = CustomColorsOptions.NormalizeColors(options.Colors);
            Options.Current.CustomColorsOptions = options;
        }

        private async Task LoadSearchPanelFilterOptions()
        {
            var entity = await this.GetUserData<SearchPanelFilterOptions>(OptionsLists.SearchPanelFilter);

            if (entity.IsEmpty)
            {
                // Allow default map to apply when no persisted filter exists.
                _storageData.TryRemove(OptionsLists.SearchPanelFilter, out _);
                // Removing the cached entry means the next SaveSearchPanelFilterOptions finds no
                // old entity. It skips the equality check and writes with a null Id.
                Options.Current.SearchPanelFilterOptions = SearchPanelFilterOptions.NewWithDefaults();
                return;
            }

            _storageData[OptionsLists.SearchPanelFilter] = entity;

            Options.Current.SearchPanelFilterOptions = entity.Data;
        }

        public async Task SaveAppActions()
        {
            if (!this.ValidateUserBeforeSave())
            {
                return;
            }

            // Current actions are turned back into the OldV1 form, the same shape LoadAppActions
            // reads, before comparing and storing.
            var appActions = _appActionService.Actions.Select(a => a.ToV1()).ToList();
            await this.CompareSaveListData(OptionsLists.HotKeys, appActions);
        }

        private Task SaveBackForwardOperations()
        {
            if (!this.ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            // The four button navigation operations are stored as one list, in order from button 1
            // to button 4.
            var backForwardOperationsList = new List<BackForwardOperation>
            {
                Options.Current.Button1NavigationOperation,
                Options.Current.Button2NavigationOperation,
                Options.Current.Button3NavigationOperation,
                Options.Current.Button4NavigationOperation,
            };

            return this.CompareSaveListData(OptionsLists.BackForwardOperations, backForwardOperationsList);
        }

        public Task SavePlaybackOptions()
        {
            if (!this.ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var playbackOptions = Options.Current.PlaybackOptions;

            // Runs before the comparison, so whatever it changes on the options is part of what is
            // compared and stored.
            playbackOptions.ValidateObsoleteMembers();

            return this.CompareSaveData(OptionsLists.Playback, playbackOptions);
        }

        public Task SaveViewOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var viewOptions = Options.Current.ViewOptions;
            return CompareSaveData(OptionsLists.View, viewOptions);
        }

        public Task SaveControlPanelOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var controlPanelOptions = Options.Current.ControlPanelOptions;
            return CompareSaveData(OptionsLists.ControlPanel, controlPanelOptions);
        }

        public Task SaveTimelinePanelOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var timelinePanelOptions = Options.Current.TimelinePanelOptions;
            return CompareSaveData(OptionsLists.TimelinePanel, timelinePanelOptions);
        }

        public Task SaveTextOverlayOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var textOverlayOptions = Options.Current.TextOverlayOptions;
            return CompareSaveData(OptionsLists.TextOverlay, textOverlayOptions);
        }

        public Task SaveTaggingOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var taggingOptions = Options.Current.TaggingOptions;
            return CompareSaveData(OptionsLists.Tagging, taggingOptions);
        }

        public Task SaveSlidesOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var slideOptions = Options.Current.SlideOptions;
            return CompareSaveData(OptionsLists.Slides, slideOptions);
        }

        private async Task SavePersistentFilterOperatorOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return;
            }

            var filterOperatorOptions = Options.Current.FilterOperatorOptions.FilterOperatorsAsList();
            await CompareSaveListData(OptionsLists.PersistentFilterOperator, filterOperatorOptions);
        }

        public Task SaveImportOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var importOptions = Options.Current.ImportOptions;
            return CompareSaveData(OptionsLists.Import, importOptions);
        }

        public Task SaveExportOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var exportOptions = Options.Current.ExportOptions;
            return CompareSaveData(OptionsLists.Export, exportOptions);
        }

        public Task SaveLivePreviewPlayerOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var livePreviewPlayerOptions = Options.Current.LivePreviewPlayerOptions;
            return CompareSaveData(OptionsLists.LivePreviewPlayer, livePreviewPlayerOptions);
        }

        public Task SaveCustomActionKeyOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var customActionKeyOptions = Options.Current.CustomActionKeyOptions;
            return CompareSaveData(OptionsLists.CustomActionKey, customActionKeyOptions);
        }

        public Task SaveSacsOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var sacsOptions = Options.Current.SacsOptions;
            return CompareSaveData(OptionsLists.Sacs, sacsOptions);
        }

        private Task SaveInternalInterventionsOptions()
        {
            // Stores a new object that carries only the InternalInterventions list taken from the
            // current options. Only that member is compared and persisted.
            var options = new InternalInterventionsOptions()
            {
                InternalInterventions = Options.Current.InternalInterventionsOptions.InternalInterventions
            };
            return CompareSaveData(OptionsLists.InternalInterventions, options);
        }

        public Task SaveUnseenEditsOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var unseenEditsOptions = Options.Current.UnseenEditsOptions;
            return CompareSaveData(OptionsLists.UnseenEdits, unseenEditsOptions);
        }

        public Task SaveGridSortOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var gridSortOptions = Options.Current.GridSortOptions;
            return CompareSaveData(OptionsLists.GridSort, gridSortOptions);
        }

        public Task SaveCustomColorsOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var customColorsOptions = Options.Current.CustomColorsOptions;
            // Colors are normalised before comparing, the same way as on load, so the stored and
            // compared form is the normalised one.
            customColorsOptions.Colors = CustomColorsOptions.NormalizeColors(customColorsOptions.Colors);
            return CompareSaveData(OptionsLists.CustomColors, customColorsOptions);
        }

        public Task SaveSearchPanelFilterOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var searchPanelFilterOptions = Options.Current.SearchPanelFilterOptions;
            return CompareSaveData(OptionsLists.SearchPanelFilter, searchPanelFilterOptions);
        }

        public Task SaveGeneralOptions()
        {
            if (!ValidateUserBeforeSave())
            {
                return Task.CompletedTask;
            }

            var generalOptions = Options.Current.GeneralOptions;
            return CompareSaveData(OptionsLists.General, generalOptions);
        }

        private async Task CompareSaveData<TData>(string key, TData data) where TData : IVersionable
        {
            StorageEntity<TData> oldStorageEntity = null;
            if (_storageData.TryGetValue(key, out var storageEntity))
            {
                oldStorageEntity = storageEntity as StorageEntity<TData>;
            }

            // The version is stamped before comparing, so the stamp is part of the equality check
            // with the cached entity.
            data.PresetLatestVersion();

            // An unchanged section costs no storage call. For example, if view options were loaded
            // and not edited, Equals is true and the method returns at once. When nothing is
            // cached for the key, or the cached entity is empty, the section is always written.
            if (oldStorageEntity is { IsEmpty: false })
            {
                if (oldStorageEntity.Data.Equals(data))
                {
                    return;
                }
            }

            // The old entity's Id is carried over, so a changed section keeps the identity it was
            // loaded with. When nothing was cached, Id is null.
            var storageItem = new StorageEntity<TData> { Id = oldStorageEntity?.Id, Name = key, Data = data };
            await this.SaveUserData(storageItem).ConfigureAwait(false);
            // The cache is updated only after SaveUserData returns. If the write throws, the old
            // entity stays cached and the next save compares against it again. If SaveUserDataNow
            // returns early because storage is unavailable, the new entity is cached all the same.
            _storageData[key] = storageItem;
        }

        /// <summary>
        /// Same flow as CompareSaveData for list-shaped sections, but no version is stamped. Lists
        /// are compared with IsEquivalentTo instead of Equals.
        /// </summary>
        private async Task CompareSaveListData<TData>(string key, List<TData> data)
        {
            StorageEntity<List<TData>> oldStorageEntity = null;
            if (_storageData.TryGetValue(key, out var storageEntity))
            {
                oldStorageEntity = storageEntity as StorageEntity<List<TData>>;
            }

            if (oldStorageEntity is { IsEmpty: false })
            {
                if (oldStorageEntity.Data.IsEquivalentTo(data))
                {
                    return;
                }
            }

            var storageItem = new StorageEntity<List<TData>> { Id = oldStorageEntity?.Id, Name = key, Data = data };
            await this.SaveUserData(storageItem).ConfigureAwait(false);
            _storageData[key] = storageItem;
        }

        private async Task SaveUserData<TData>(StorageEntity<TData> entity)
        {
            // One save at a time, in the order asked: Help > Info Buttons saves the view options twice at once
            // (the info dialogs' list, then both lists), and the older copy landing last lost the bubbles' list.
            await _saving.WaitAsync().ConfigureAwait(false);
            try
            {
                // SaveUserDataNow looks up the existing record and then writes it, and this lock
                // keeps another save from slipping in between the two steps.
                await SaveUserDataNow(entity).ConfigureAwait(false);
            }
            finally
            {
                // Released in finally, so one failed write does not block every later save.
                _saving.Release();
            }
        }

        private async Task SaveUserDataNow<TData>(StorageEntity<TData> entity)
        {
            // The storage payload is built from the entity before checking whether application
            // storage is available.
            var payload = entity.ToApplicationDataEntity();

            if (DataProvider.ApplicationStorage == null)
            {
                return;
            }

            // Reads through DataProvider but writes through DataAggregator. Copying the
            // AppStorageId already stored under this name onto the payload makes the write carry
            // that id. A blank id leaves the payload's own value.
            var existingData = await DataProvider.ApplicationStorage.GetApplicationData(payload.Name).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(existingData?.AppStorageId))
            {
                payload.AppStorageId = existingData.AppStorageId;
            }
            await DataAggregator.ApplicationStorage.SetApplicationData(payload).ConfigureAwait(false);
        }

        private async Task<StorageEntity<TData>> GetUserData<TData>(string name, bool ignoreJsonErrors = false) where TData : class
        {
            // Starts as Empty and stays so when no record exists under the name or when reading or
            // parsing throws. Callers see both cases as nothing stored.
            var storageEntity = StorageEntity<TData>.Empty;

            try
            {
                var data = await DataProvider.ApplicationStorage.GetApplicationData(name).ConfigureAwait(false);
                if (data != null)
                {
                    // ignoreJsonErrors is passed on to parsing, where only the hotkey and slide
                    // loaders set it to true.
                    storageEntity = StorageEntity<TData>.FromApplicationEntity(data, ignoreJsonErrors);
                }

            }
            catch (Exception ex)
            {
                // Any failure, including application storage being null, is logged as a warning
                // with the record name, and the section keeps its current value.
                Log.Logger.Warning(ex, $"Failed to load Application Data for '{name}'");
            }

            return storageEntity;
        }

        /// <summary>
        /// CallerMemberName fills callerName with the calling method's name, so the log shows which
        /// save was dropped, for example SaveViewOptions, or Save when the whole batch is refused.
        /// </summary>
        private bool ValidateUserBeforeSave([CallerMemberName] string callerName = null)
        {
            // Covers both no user context and a user not yet signed in or already signed out.
            // Either way nothing is written, and the Task-returning savers finish with a completed
            // task.
            if (this.User == null || !this.User.IsAuthenticated)
            {
                Log.Warning("User is not authenticated yet or already! Configuration not saved! {Configuration}", callerName);
                return false;
            }

            // Authenticated but without a UserId counts as not initialised. It is logged as an
            // error, not a warning, and the save is refused.
            if (string.IsNullOrEmpty(this.User.Current.UserId))
            {
                Log.Error("User is not initialized yet! Configuration not saved! {Configuration}", callerName);
                return false;
            }

            return true;
        }
    }
}
