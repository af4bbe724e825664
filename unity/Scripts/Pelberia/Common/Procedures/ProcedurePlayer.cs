using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using Pelberia.Common.Highlighting;
using Pelberia.Common.Procedures.HandEmulation;
using Pelberia.Common.VoiceGuidance;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Plays one procedure in its viewer: sets up its ids, languages and content, steps through its
    /// step groups by starting each step's operation handlers and moving on when they finish,
    /// replays steps quickly (or slowly, when auto-playing) to reach a step further on, rolls the
    /// scene back for earlier steps, runs the procedure's events, and keeps every player of the
    /// room at the same step through the viewer's network sync while the procedure is locked.
    /// Its live state is <see cref="State"/>; user commands arrive through its
    /// <see cref="ProcedurePlayerState.ICallbackHandler"/>.
    /// </summary>
    public partial class ProcedurePlayer : MonoBehaviour, ProcedurePlayerState.ICallbackHandler
    {
        /// <summary>How the player is moving through steps by itself: not at all, quickly (no waiting,
        /// animations jump to their end), slowly (each step plays out for a while), or simulating
        /// for the editor's preview.</summary>
        public enum AutoPlayMode
        {
            Off,
            Quick,
            Slow,
            Simulate,
            None = Off,
        }

        /// <summary>An entry of the event groups flattened into one list: a group (its event null), or
        /// one of its events.</summary>
        public class EventAddress
        {
            public EventGroup EventGroup;
            public EventConfiguration EventConfiguration;

            public EventAddress(EventGroup eventGroup, EventConfiguration eventConfiguration)
            {
                EventGroup = eventGroup;
                EventConfiguration = eventConfiguration;
            }
        }

        [SerializeField] private HandEmulator _handEmulatorPrefab;
        [SerializeField] private ProcedurePrefabs _procedurePrefabs;
        [SerializeField] private HighlightSettings _highlightSettings;
        [SerializeField] private LocalizedFlagLibrary _localizedFlagLibrary;
        [SerializeField] private VoiceGuidancePlayer _voiceGuidancePlayer;
        [SerializeField] private EditHighlighting _editHighlights;
        [SerializeField] private ElementsParent _elementsParent;
        [SerializeField] private Transform _procedureHelpersParent;
        [Tooltip("Seconds a step is given when the procedure plays itself slowly")]
        [SerializeField] private float _autoPlaySpeed = 1f;

        private static readonly List<ProcedurePlayer> ActivePlayers = new List<ProcedurePlayer>();

        private ProcedureNetworkSync _networkSync;
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private CancellationTokenSource _finishQuicklySource;
        private CancellationTokenSource _hardResetSource = new CancellationTokenSource();
        private bool _transformsChanged;

        public ProcedurePlayerState State { get; } = new ProcedurePlayerState();
        public ProcedureViewer Viewer { get; private set; }
        public string ProcedureId { get; private set; }
        public ProcedureIDSet IDSet { get; private set; }
        public LocalizedLoader LocalizedLoader { get; private set; }
        public ContentCache Cache { get; private set; }
        public ProcedureReferenceManager ReferenceManager { get; } = new ProcedureReferenceManager();
        public RevertHistory History { get; private set; }
        public ProcedureStateCache StateCache { get; } = new ProcedureStateCache();
        public Dictionary<string, AudioConfigurationHandler> AudioHandlers { get; } = new Dictionary<string, AudioConfigurationHandler>();

        public HandEmulator HandEmulatorPrefab => _handEmulatorPrefab;
        public ProcedurePrefabs ProcedurePrefabs => _procedurePrefabs;
        public HighlightSettings HighlightSettings => _highlightSettings;
        public LocalizedFlagLibrary LocalizedFlagLibrary => _localizedFlagLibrary;
        public VoiceGuidancePlayer VoiceGuidancePlayer => _voiceGuidancePlayer;
        public EditHighlighting EditHighlights => _editHighlights;
        public ElementsParent ElementsParent => _elementsParent;
        public Transform ProcedureElementsParent => _elementsParent != null ? _elementsParent.transform : null;
        public Transform ProcedureHelpersParent => _procedureHelpersParent;

        /// <summary>Seconds an animated change takes while the procedure plays itself; none when it jumps.</summary>
        public float CurrentAutoPlaySpeed => IsAutoPlaying == AutoPlayMode.Quick ? 0f : _autoPlaySpeed;
        public AutoPlayMode IsAutoPlaying { get; private set; } = AutoPlayMode.Off;
        public ProcedureTransitionType CurrentTransitionType { get; private set; } = ProcedureTransitionType.None;

        /// <summary>The procedure's languages (locales such as "en_us") in its order.</summary>
        public List<string> SupportedLanguages { get; private set; } = new List<string>();
        /// <summary>Each supported locale with the name it is shown by.</summary>
        public Dictionary<string, string> LanguageDictionary { get; private set; }

        public event Action<Dictionary<string, string>, List<string>, string> SupportedLanguagesSetup;
        /// <summary>Raised when a quick replay has reached its target.</summary>
        public event Action QuickPlayingCompleted;
        public event Action<ElementsParent> OnElementsParentChanged;
        public event Action OnTransformsChanged;

        /// <summary>Set by whatever moved procedure content; the change is announced once per frame.</summary>
        public bool TransformsChanged
        {
            get => _transformsChanged;
            set => _transformsChanged = value;
        }

        /// <summary>
        /// Whether guidance (highlights, lines, arrows) must stay hidden: a procedure in the space
        /// is playing with its guidance turned off, or is replaying steps quickly.
        /// </summary>
        public static bool IsGuidanceBlocked()
        {
            return ActivePlayers.Any(player => player.State.IsStarted.Value &&
                                               (!player.State.GuidanceEnabled.Value || player.IsAutoPlaying == AutoPlayMode.Quick));
        }

        /// <summary>The event groups as one list: each group followed by its events.</summary>
        public static List<EventAddress> GetFlattenedEventGroupsAndEvents(List<EventGroup> eventGroups)
        {
            var result = new List<EventAddress>();
            foreach (var eventGroup in eventGroups ?? new List<EventGroup>())
            {
                result.Add(new EventAddress(eventGroup, null));
                foreach (var eventConfiguration in eventGroup?.Events ?? new List<EventConfiguration>())
                {
                    result.Add(new EventAddress(eventGroup, eventConfiguration));
                }
            }
            return result;
        }

        private void Awake()
        {
            _voiceGuidancePlayer ??= GetComponentInChildren<VoiceGuidancePlayer>(true);
            _elementsParent ??= GetComponentInChildren<ElementsParent>(true);
            _editHighlights ??= GetComponentInChildren<EditHighlighting>(true);
            _procedurePrefabs ??= GetComponentInChildren<ProcedurePrefabs>(true);
            _highlightSettings ??= GetComponentInChildren<HighlightSettings>(true);
            _localizedFlagLibrary ??= GetComponentInChildren<LocalizedFlagLibrary>(true);
            if (_procedureHelpersParent == null)
            {
                _procedureHelpersParent = new GameObject("ProcedureHelpers").transform;
                _procedureHelpersParent.SetParent(transform, false);
            }
            if (_elementsParent == null)
            {
                var elements = new GameObject("Elements");
                elements.transform.SetParent(transform, false);
                _elementsParent = elements.AddComponent<ElementsParent>();
            }
            History = new RevertHistory(this);
            State.CallbackHandler = this;
            State.GuidanceEnabled.Set(true, false);
            State.JumpEnabled.Set(true, false);
            ActivePlayers.Add(this);
        }

        private void Update()
        {
            if (_transformsChanged)
            {
                _transformsChanged = false;
                OnTransformsChanged?.Invoke();
            }
        }

        private void OnDestroy()
        {
            ActivePlayers.Remove(this);
            _hardResetSource.Cancel();
            SynergyStateManager.ClearAllSubscriptions(this);
            LocalizedLoader?.Dispose();
            State.UnPublish();
        }

        /// <summary>Called by the viewer when it is set up: the viewer whose procedure this plays and
        /// the network sync that carries its commands to the room.</summary>
        public void Init(ProcedureViewer viewer, ProcedureNetworkSync networkSync)
        {
            Viewer = viewer;
            _networkSync = networkSync;
            if (!State.IsPublished)
            {
                State.Publish();
            }
        }

        /// <summary>A token cancelled whenever the procedure is cleared, which ends everything running for it.</summary>
        public CancellationToken GetHardResetCancellationToken() => _hardResetSource.Token;

        #region Lock

        /// <summary>
        /// Takes the player's lock, which setting up, changing and moving through the procedure hold,
        /// one at a time. With finishQuickly, whatever holds it now is asked to finish quickly. Gives
        /// the source that asks the new holder to finish quickly, or null when the lock could not be
        /// had within a minute.
        /// </summary>
        public async Task<CancellationTokenSource> GetLock(bool finishQuickly)
        {
            if (finishQuickly)
            {
                _finishQuicklySource?.Cancel();
            }
            if (!await _lock.WaitAsync(60000))
            {
                Debug.LogError("[ProcedurePlayer] Could not get the player lock");
                return null;
            }
            _finishQuicklySource = CancellationTokenSource.CreateLinkedTokenSource(_hardResetSource.Token);
            return _finishQuicklySource;
        }

        public Task FreeLock(CancellationTokenSource finishQuicklySource)
        {
            if (finishQuicklySource != null && _finishQuicklySource == finishQuicklySource)
            {
                _finishQuicklySource = null;
            }
            finishQuicklySource?.Dispose();
            _lock.Release();
            return Task.CompletedTask;
        }

        /// <summary>Whether the lock is free now, i.e. nothing is setting up or moving the procedure.</summary>
        public bool CouldHaveGrabbedLock() => _lock.CurrentCount > 0;

        #endregion

        #region Setup

        /// <summary>
        /// Sets the procedure up for playing (or editing): upgrades its old fields, registers its ids,
        /// loads its languages and their files, loads its content and places the instances, and
        /// leaves it at its start, not playing. Gives whether it worked and the error if not.
        /// </summary>
        public async Task<(bool, SynergyHttpError)> SetupAsync(Procedure procedure, ProcedureViewerState viewerState, CancellationToken cancellationToken, bool editMode)
        {
            if (procedure == null)
            {
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.PartialContent, "No procedure to set up", true));
            }
            Debug.Log($"[ProcedurePlayer] Setting up procedure {procedure.Title ?? procedure.ID} (edit mode {editMode})");
            UpgradeProcedure(procedure);
            ProcedureId = procedure.ID;

            SynergyStateManager.CallbackAsOne(() =>
            {
                State.Procedure.Set(procedure);
                State.IsStarted.Set(false);
                State.IsCompleted.Set(false);
                State.StepGroupIndex.Set(0);
                State.StepIndex.Set(0);
                State.CurrentOperationHandlers.Set(new List<ProcedurePlayerState.OperationHandlerPointer>());
                State.CurrentEventState.Set(new CurrentEventState());
                State.Mode.Set(ProcedurePlayerMode.TransitioningOutgoing);
            });

            IDSet = new ProcedureIDSet(procedure, this);
            IDSet.RegisterAllIds(procedure, editMode);
            MarkEventActions();

            LocalizedLoader?.Dispose();
            LocalizedLoader = new LocalizedLoader(viewerState, Application.temporaryCachePath);
            var language = ChooseLanguage(procedure, State.ActiveLanguage.Value);
            LocalizedLoader.SetLanguage(language);
            var (languagesLoaded, languageError) = await LocalizedLoader.LoadLocalizedModules(editMode, cancellationToken);
            if (!languagesLoaded)
            {
                Debug.LogWarning("[ProcedurePlayer] Language files not loaded: " + (languageError?.ErrorText ?? "none found"));
            }
            cancellationToken.ThrowIfCancellationRequested();
            State.ActiveLanguage.Set(language);
            SetupLanguages();
            _voiceGuidancePlayer?.Init(LocalizedLoader, this);

            var internalState = SynergyStateManager.GetSingleton<InternalProcedureManagerState>(false);
            Cache ??= (internalState?.ContentCache.Value ?? new ContentCache()).CreateFor(transform);
            var contentError = await LoadContent(procedure, cancellationToken);
            if (contentError != null)
            {
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.PartialContent, contentError, true));
            }

            SetupReferences();
            UpdateHighlightColors();
            State.SetupOnce.Set(true);
            State.Mode.Set(ProcedurePlayerMode.TransitioningIncoming);
            State.Mode.Set(editMode ? ProcedurePlayerMode.DetailedPreview : StoppedMode());
            return (true, null);
        }

        /// <summary>Moves fields that older procedures keep elsewhere to where this version reads them.</summary>
        private static void UpgradeProcedure(Procedure procedure)
        {
            procedure.ID ??= Guid.NewGuid().ToString();
#pragma warning disable CS0618 // the old fields are read only to upgrade them
            if (procedure.Languages.Count == 0 && procedure.SupportedLanguages?.Count > 0)
            {
                procedure.Languages = procedure.SupportedLanguages.Select(locale => new LanguageSetting { Locale = locale }).ToList();
                procedure.SupportedLanguages.Clear();
            }
            if (procedure.EventGroups.Count == 0 && procedure.EventConfigurations?.Count > 0)
            {
                procedure.EventGroups.Add(new EventGroup { ID = "Events", Events = new List<EventConfiguration>(procedure.EventConfigurations) });
                procedure.EventConfigurations.Clear();
            }
#pragma warning restore CS0618
        }

        /// <summary>The language to show: the one asked for if the procedure has it, else its first
        /// language, else English.</summary>
        private static string ChooseLanguage(Procedure procedure, string wanted)
        {
            var locales = procedure.Languages.Select(language => language.Locale).Where(locale => !string.IsNullOrEmpty(locale)).ToList();
            if (wanted != null && locales.Contains(wanted))
            {
                return wanted;
            }
            return locales.FirstOrDefault() ?? "en_us";
        }

        /// <summary>Reads the procedure's languages again and tells the language pickers.</summary>
        public void SetupLanguages()
        {
            var procedure = State.Procedure.Value;
            SupportedLanguages = procedure?.Languages.Select(language => language.Locale).Where(locale => !string.IsNullOrEmpty(locale)).Distinct().ToList()
                                 ?? new List<string>();
            LanguageDictionary = SupportedLanguages.ToDictionary(locale => locale, locale => ProcedureLanguageData.GetNameFromLocale(locale, false) ?? locale);
            SupportedLanguagesSetup?.Invoke(LanguageDictionary, SupportedLanguages, State.ActiveLanguage.Value);
        }

        public Sprite GetFlagForLanguage(string locale)
        {
            if (_localizedFlagLibrary == null || string.IsNullOrEmpty(locale))
            {
                return null;
            }
            // A locale "en_us" shows the flag of its country, "us".
            var country = locale.Contains('_') ? locale.Substring(locale.LastIndexOf('_') + 1) : locale;
            return _localizedFlagLibrary.TryGetFlag(country.ToLowerInvariant());
        }

        /// <summary>The user picked a language: every player of a locked procedure switches to it.</summary>
        public void LanguageSelected(string locale)
        {
            if (IsLocked() && _networkSync != null)
            {
                _networkSync.RequestAllChangeLanguage(locale);
            }
            else
            {
                ChangeLanguage(locale);
            }
        }

        /// <summary>Loads the content files of the procedure into the cache and places their instances.</summary>
        private async Task<string> LoadContent(Procedure procedure, CancellationToken cancellationToken)
        {
            Cache.Clear(this);
            ReferenceManager.Clear();
            foreach (Transform child in ProcedureElementsParent.Cast<Transform>().ToList())
            {
                Destroy(child.gameObject);
            }
            var error = await Cache.LoadConfigurations(this, AllContentConfigurations(procedure), cancellationToken);
            OnElementsParentChanged?.Invoke(_elementsParent);
            return error;
        }

        private static IEnumerable<ContentConfiguration> AllContentConfigurations(Procedure procedure) =>
            procedure.ContentConfigurations.Concat(procedure.Images).Concat(procedure.Videos).Where(configuration => configuration != null);

        /// <summary>Registers every placed instance and its parts under their reference names, and
        /// remembers where each starts so a rollback can put it back.</summary>
        public void SetupReferences()
        {
            ReferenceManager.Clear();
            if (Cache == null)
            {
                return;
            }
            foreach (var (configuration, instance, behaviour) in Cache.GetInstances())
            {
                ReferenceManager.AddInstance(behaviour, instance, configuration);
            }
        }

        /// <summary>Loads more content configurations (added while editing). Null when they loaded,
        /// else what failed.</summary>
        public async Task<string> LoadExtraContent(ContentConfiguration[] configurations)
        {
            var error = await Cache.LoadConfigurations(this, configurations, GetHardResetCancellationToken());
            SetupReferences();
            OnElementsParentChanged?.Invoke(_elementsParent);
            return error;
        }

        /// <summary>Loads a configuration's file again (after it was replaced) and puts its instances back.</summary>
        public async Task<string> LoadChangedContent(ContentConfiguration configuration)
        {
            Cache.Remove(configuration);
            var error = await Cache.LoadConfigurations(this, new[] { configuration }, GetHardResetCancellationToken());
            SetupReferences();
            var mode = State.Mode.Value;
            State.Mode.Set(ProcedurePlayerMode.PostRenderFix);
            State.Mode.Set(mode);
            OnElementsParentChanged?.Invoke(_elementsParent);
            return error;
        }

        /// <summary>Takes a configuration (deleted while editing) and its instances out of the scene.</summary>
        public void DeleteSingleContent(ContentConfiguration configuration)
        {
            Cache?.Remove(configuration);
            SetupReferences();
            OnElementsParentChanged?.Invoke(_elementsParent);
        }

        /// <summary>Rebuilds the instances of a configuration whose model was edited, keeping their places.</summary>
        public void ApplyModelChangesToInstances(ContentConfiguration configuration)
        {
            if (configuration == null || Cache == null)
            {
                return;
            }
            Cache.RebuildInstances(this, configuration);
            SetupReferences();
            OnElementsParentChanged?.Invoke(_elementsParent);
        }

        public void DebugContentCache(string label)
        {
            Debug.Log($"[ProcedurePlayer] {label}: {Cache?.Describe() ?? "no content cache"}");
        }

        /// <summary>The procedure object of the class with this id (with or without its class prefix),
        /// if it is a T; fieldName is the field the id is kept in.</summary>
        public T GetObjectByUID<T>(string id, IDClass prefixClass, out string fieldName) where T : class
        {
            fieldName = null;
            if (string.IsNullOrEmpty(id) || IDSet == null)
            {
                return null;
            }
            var target = ProcedureIDSet.HasPrefix(id)
                ? IDSet.GetTargetWithPrefixedId(id, out fieldName)
                : IDSet.GetTargetWithShortId(id, prefixClass, out fieldName);
            return target as T;
        }

        public EventConfiguration GetEventConfigurationById(string id)
        {
            return State.Procedure.Value?.EventGroups.SelectMany(group => group.Events).FirstOrDefault(e => e != null && (e.UID == id || e.ID == id));
        }

        public EventGroup GetEventGroupById(string id)
        {
            return State.Procedure.Value?.EventGroups.FirstOrDefault(group => group != null && (group.UID == id || group.ID == id));
        }

        /// <summary>Marks every operation and action inside an event as running in the event context,
        /// whose guidance settings they take; all others run in the steps' context.</summary>
        public void MarkEventActions()
        {
            var procedure = State.Procedure.Value;
            if (procedure == null)
            {
                return;
            }
            TraverseInfo.SimpleTraverse(procedure.StepGroups, o =>
            {
                if (o is OperationActionBase item)
                {
                    item.Context = Procedure.ProcedureContext.Normal;
                }
            });
            TraverseInfo.SimpleTraverse(procedure.EventGroups, o =>
            {
                if (o is OperationActionBase item)
                {
                    item.Context = Procedure.ProcedureContext.Event;
                }
            });
        }

        /// <summary>Gives the highlight settings the procedure's guidance colours.</summary>
        public void UpdateHighlightColors()
        {
            var procedure = State.Procedure.Value;
            if (procedure == null || _highlightSettings == null)
            {
                return;
            }
            _highlightSettings.SetColors(procedure.GuidanceColor, procedure.GuidanceFocusColor, procedure.CoordinationReadyColor);
        }

        /// <summary>While editing, a collider of an operation is drawn so its author sees it.</summary>
        public void VisualizeColliderIfEditor(Collider collider)
        {
            if (collider != null && IsEditing())
            {
                GetComponentInChildren<ColliderRenderer>(true)?.AddCollider(collider);
            }
        }

        public void DeVisualizeColliderIfEditor(Collider collider)
        {
            if (collider != null)
            {
                GetComponentInChildren<ColliderRenderer>(true)?.RemoveCollider(collider);
            }
        }

        private static bool IsEditing()
        {
            var managerState = SynergyStateManager.GetSingleton<ProcedureManagerState>(false);
            return managerState != null && managerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit;
        }

        /// <summary>
        /// Stops everything the procedure runs (its step, events, voice), takes its content out of the
        /// scene and forgets its history, before the procedure is set up again.
        /// </summary>
        public void ClearProcedure()
        {
            State.Mode.Set(ProcedurePlayerMode.TransitioningOutgoing);
            _hardResetSource.Cancel();
            _hardResetSource = new CancellationTokenSource();
            foreach (var pointer in State.CurrentOperationHandlers.Value ?? new List<ProcedurePlayerState.OperationHandlerPointer>())
            {
                pointer.OperationHandler.CleanUp(true);
            }
            foreach (var eventState in State.CurrentEventState.Value?.EnabledEventStates.Values.ToList() ?? new List<EventState>())
            {
                eventState.ForceStop();
            }
            _ = _voiceGuidancePlayer?.Stop();
            foreach (var handler in AudioHandlers.Values.ToList())
            {
                handler.Cleanup();
            }
            AudioHandlers.Clear();
            RollbackAll();
            History.Clear();
            StateCache.Clear();
            _playbackHistory.Clear();
            SynergyStateManager.CallbackAsOne(() =>
            {
                State.CurrentOperationHandlers.Set(new List<ProcedurePlayerState.OperationHandlerPointer>());
                State.CurrentEventState.Set(new CurrentEventState());
                State.IsStarted.Set(false);
                State.IsCompleted.Set(false);
            });
            Cache?.Clear(this);
            ReferenceManager.Clear();
            foreach (Transform helper in _procedureHelpersParent.Cast<Transform>().ToList())
            {
                Destroy(helper.gameObject);
            }
        }

        #endregion
    }
}
