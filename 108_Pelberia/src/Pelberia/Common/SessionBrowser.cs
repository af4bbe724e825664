/*
 * Drives the space and session browser UI: it builds one set of content providers per page, feeds
 * them to a main frame and a sidebar frame, and rebuilds their layout whenever the browser mode
 * changes or a provider reports new entries. OnEnable fetches the shared state singletons and
 * subscribes to them. SetupProviders runs once the connection reaches LoggedInAndSynched and
 * creates every provider. After that, RefreshView decides which providers fill the page for the
 * current mode. Mode changes go through the TheBrowserMode property, which clears search and
 * triggers meeting fetches as a side effect. OnDisable unsubscribes and disposes the providers, so
 * a later enable builds a fresh set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.CVI;
using Modules.SynergyXR_SynergyAppState.Scripts;
using Pelberia.Common.Meetings;
using Synergy.Modules.PopupSystem;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;
using Vuplex.WebView;

namespace Pelberia.Common
{
    /// <summary>
    /// When running in VR, the meeting popup is parented to the first Canvas found under this
    /// object, so the component expects such a canvas among its children.
    /// </summary>
    public class SessionBrowser : MonoBehaviour
    {
#region Inspector data

        /// <summary>
        /// Card prefabs for non-iPhone devices; the GetXxxCardPrefab helpers choose between these
        /// and the iPhone set at provider creation time.
        /// </summary>
        [Header("Prefabs")]
        [SerializeField]
        private RectTransform _sessionEntryPrefab;

        [SerializeField] private RectTransform _newSpaceEntryPrefab;
        [SerializeField] private RectTransform _existingSpaceEntryPrefab;
        [SerializeField] private RectTransform _templateSpaceEntryPrefab;
        [SerializeField] private RectTransform _mainMenuButtonPrefab;
        [SerializeField] private RectTransform _iosMainMenuButtonPrefab;
        [SerializeField] private RectTransform _activeMeetingEntryPrefab;
        [SerializeField] private RectTransform _headlinePrefab;
        [SerializeField] private RectTransform _newRowPrefab;
        /// <summary>
        /// Shown beside the "Featured" headline on the saved-space page; it is the only headline
        /// given an image.
        /// </summary>
        [SerializeField] private Sprite _featuredHeadlineImage;
        
        /// <summary>
        /// Chosen over the generic prefabs whenever PlatformState.IsIphone is set, so every slot
        /// here must be assigned for iPhone builds.
        /// </summary>
        [Header("iPhone Specific Prefabs")]
        [SerializeField] private RectTransform _iphoneSessionEntryPrefab;
        [SerializeField] private RectTransform _iphoneNewSpaceEntryPrefab;
        [SerializeField] private RectTransform _iphoneExistingSpaceEntryPrefab;
        [SerializeField] private RectTransform _iphoneTemplateSpaceEntryPrefab;
        [SerializeField] private RectTransform _iphoneMainMenuButtonPrefab;
        [SerializeField] private RectTransform _iphoneActiveMeetingEntryPrefab;
        
        
        
        /// <summary>
        /// Indexed directly by the main-menu and training setup code, which reads entries 0 to 4,
        /// so this list needs at least five sprites.
        /// </summary>
        [SerializeField] private List<Sprite> _crossPlatformSprites;
        /// <summary>
        /// Only entries 2 and 3 are read, for the QR-code and new-physical-space cards, so at least
        /// four sprites are needed.
        /// </summary>
        [SerializeField] private List<Sprite> _handheldOnlySprites;

        /// <summary>
        /// SpaceThumbnailModifier substitutes these two sprites for spaces whose tags mark them as
        /// a physical scan or a placed AR space.
        /// </summary>
        [SerializeField] private Sprite _scannedEnvironmentThumbnail;
        [SerializeField] private Sprite _arSpaceThumbnail;
        /// <summary>
        /// Shared placeholder for cards without a thumbnail; it is also handed to every meeting,
        /// session and space provider.
        /// </summary>
        [SerializeField] private Sprite _missingThumbnailFallback;
        [SerializeField] private Sprite _meetingNotifyPopupIcon;
        [SerializeField] private Sprite _meetingNotifyPopupBackdrop;

        /// <summary>
        /// Main content frame; its State becomes _browserFrameState after Init and carries search,
        /// sort and training-mode settings.
        /// </summary>
        [SerializeField]
        public GenericBrowserFrame _browserFrame;

        /// <summary>
        /// Secondary frame filled only on the training and template pages with the LMS-code and QR
        /// shortcuts.
        /// </summary>
        [SerializeField]
        private GenericBrowserFrame _sideBar;
        
        [SerializeField]
        private TMP_InputField _searchField;

        [SerializeField]
        private ThumbnailSortDropdown _sessionSortDropdown;

        [SerializeField] 
        private TMP_Text _userNameText;
        
        [SerializeField] 
        private TMP_Text _userNameTextUserMenu;

        [SerializeField] 
        private TMP_Text _userBackendText;
        
        [SerializeField] 
        private TMP_Text _userBackendTextUserMenu;

        [SerializeField] 
        private GameObject _userMenu;

        /// <summary>
        /// Covers the list while the space list is being fetched (see SpaceAvailability).
        /// </summary>
        [SerializeField]
        private GameObject _listOccluder;

        /// <summary>
        /// Shown when the live count is zero, and also while the providers have not been created
        /// yet.
        /// </summary>
        [SerializeField] 
        private GameObject _noLiveMeetingsTextHolder;
        
        [SerializeField] 
        private GameObject _noPlannedMeetingsTextHolder;

        /// <summary>
        /// Its top offset is moved in RefreshView so the list starts lower on pages that show a
        /// search and sort bar.
        /// </summary>
        [SerializeField]
        private RectTransform _listRectHolder;

        /// <summary>
        /// Toggled per page from BrowserPageSetup.HasSearchAndSortBar.
        /// </summary>
        [SerializeField] 
        private GameObject _searchAndSortBar;
        
        

        [SerializeField] 
        private Button _searchOpenButton;

        [SerializeField] 
        private Button _searchCloseButton;
        
        [SerializeField]
        private Button _btnBackFromNewSession;

        [SerializeField]
        private Button _btnBackFromLiveSession;

        [SerializeField]
        private Button _btnBackFromTrainingSpace;

        [SerializeField]
        private Button _logoutBtn;
        
        /// <summary>
        /// Page roots; several browser modes share one of these objects, as mapped in Start.
        /// </summary>
        [Header("Layouts")]
        [SerializeField] private GameObject _mainMenuMode;
        [SerializeField] private GameObject _joinSessionMode;
        
        [SerializeField] private GameObject _newSpaceMode;
        [SerializeField] 
        private GameObject _trainingSpaceMode;
        
        [SerializeField] 
        private GameObject _offlineSpaceMode;
        
        [SerializeField]
        private StartNewSessionMenu _startNewSessionLayout;
        
        /// <summary>
        /// Three tab bars, one for each group of related modes; RefreshView tells only the bar for
        /// the current group to mirror the mode.
        /// </summary>
        [SerializeField]
        private ToggleableSessionBar _toggleableNewSessionBar;
        
        [SerializeField]
        private ToggleableSessionBar _toggleableLiveSessionBar;
        
        [SerializeField]
        private ToggleableSessionBar _toggleableTrainingSessionBar;

        /// <summary>
        /// The kiosk layout and the pin prompt layout share _screenSpaceOccluder, and each only
        /// hides it when the other is not showing.
        /// </summary>
        [SerializeField]
        private GameObject _kioskModeLayout;
        [SerializeField]
        private KioskMode _kioskModeScript;

        [SerializeField]
        private GameObject _pinPromptLayout;
        [SerializeField]
        private PinPrompt _pinPrompt;

        [SerializeField] 
        private UserMenu.UserMenu _userMenuScript;

        /// <summary>
        /// Optional, so every use checks it for null.
        /// </summary>
        [SerializeField]
        private GameObject _screenSpaceOccluder;

        [Header("Sort icons")]
        [SerializeField] private Sprite _sortIconTitle;
        [SerializeField] private Sprite _sortIconLastModified;
        [SerializeField] private Sprite _sortIconHostName;

#endregion
        
#region New space
        /// <summary>
        /// Main-menu cards, created in SetupMainMenuProviders and added to the frame in a fixed
        /// order when the mode is MainMenu.
        /// </summary>
        private MainMenuButtonProvider _newSpaceButtonProvider;
        private MainMenuButtonProvider _openSpaceButtonProvider;
        private MainMenuButtonProvider _openTrainingSpaceButtonProvider;
        private MainMenuButtonProvider _joinSessionButtonProvider;
        /// <summary>
        /// Placed between the third and fourth main-menu cards to start a second row.
        /// </summary>
        private NewRowProvider _mainMenuNewlineProvider;
        private MainMenuButtonProvider _newArSpaceButtonProvider;
        private MainMenuButtonProvider _qrCodeButtonProvider;
        
        /// <summary>
        /// Must run after SetupJoinSessionProvider, because the JOIN card receives _sessionProvider
        /// and would otherwise get null. On the JOIN and TRAINING cards the seventh argument is
        /// null, while every other card passes a predicate that returns true.
        /// </summary>
        private void SetupMainMenuProviders()
        {
            _mainMenuNewlineProvider = new NewRowProvider(_newRowPrefab);
            
            _newSpaceButtonProvider = new MainMenuButtonProvider(
                GetMainMenuCardPrefab(),
                "NEW VIRTUAL",
                "Start a session in a virtual environment.",
                NewMeetingClicked,
                _crossPlatformSprites[0],
                true,
                _ => true,
                null);

            _openSpaceButtonProvider = new MainMenuButtonProvider(
                GetMainMenuCardPrefab(),
                title: "OPEN",
                "Start a session from a previously saved space.",
                SavedMeetingClicked,
                _crossPlatformSprites[3],
                true,
                _ => true,
                null);
            
            _joinSessionButtonProvider = new MainMenuButtonProvider(
                GetMainMenuCardPrefab(),
                title: "JOIN",
                "Join your colleagues in their sessions.",
                LiveSessionClicked,
                _crossPlatformSprites[1],
                true,
                null,
                _sessionProvider
                );

            _newArSpaceButtonProvider = new MainMenuButtonProvider(
                GetMainMenuCardPrefab(),
                title: "NEW PHYSICAL",  
                "Start a session in your own environment.",
                CreateNewArSessionClicked,
                _handheldOnlySprites[3],
                true,
                _ => true,
                null);
            
            _openTrainingSpaceButtonProvider = new MainMenuButtonProvider(
                GetMainMenuCardPrefab(),
                title: "TRAINING",
                "Access your training spaces.",
                TrainingMenuClicked,
                _crossPlatformSprites[2],
                true,
                null,
                null);
            
            // The sixth argument here is true only on iOS or Quest; every other card passes a
            // constant true.
            _qrCodeButtonProvider = new MainMenuButtonProvider(
                GetMainMenuCardPrefab(),
                title: "QR CODE",
                "Scan a QR code to enter a specific space.",
                StartQrCodeScanner,
                _handheldOnlySprites[2],
                _platformState.IsIOS || _platformState.IsOculusQuest,
                _ => true,
                null);
        }

        /// <summary>
        /// Shared by the main-menu and training QR cards. Without camera access it shows a popup
        /// built from the alignment state's texts; with access it switches the user flow to
        /// ScanningQr and leaves the scanning to whatever reacts to that state.
        /// </summary>
        private void StartQrCodeScanner()
        {
            if(!_anchorAlignmentState.QrCamAccess.Value)
            {
                PopupManager.Instance.CallRequestPopup(new RequestPopupSettings
                {
                    Header = _anchorAlignmentState.QrNotAvailableHeaderGeneral,
                    Message = _anchorAlignmentState.QrNotAvailableMessageGeneral,
                    MessageType = PopupManager.MessageType.CrashRelated,
                    Buttons = new List<PopupButton>() {new PopupButton("Ok")}
                });
            }
            else
            {
                _userState.UserFlowState.Set(SynergyUserState.FlowState.ScanningQr);
            }
        }

        /// <summary>
        /// Provider/headline pairs for the NewSpace page, added to the frame as headline then
        /// provider in the Custom, Experiences, Default order.
        /// </summary>
        private NewSpaceProvider _newCustomSpaceProvider;
        private HeadlineProvider _customHeadline;
        
        private NewSpaceProvider _newDefaultSpaceProvider;
        private HeadlineProvider _defaultHeadline;
        
        private ExistingSpaceProvider _newExperienceProvider;
        private HeadlineProvider _experiencesHeadline;

        /// <summary>
        /// Fills _newSpaceProviders and _existingSpaceProviders. SessionProvider instances receive
        /// these lists later, so this must run before SetupJoinSessionProvider. All three providers
        /// here call RefreshViewNewSpace, which only rebuilds the layout while the NewSpace page is
        /// shown.
        /// </summary>
        private void SetupNewSpaceProviders()
        {
            _newCustomSpaceProvider = new NewSpaceProvider(
                GetNewSpaceCardPrefab(),
                _spaceListState,
                NewSpaceLaunchMenu,
                _missingThumbnailFallback,
                null,
                new List<string>()
                {
                    "|sxr|sharedcommon",
                    "|sxr|demospace",
                    "|sxr|templatespace"
                }
                );
            
            _newCustomSpaceProvider.OnEntriesUpdated += RefreshViewNewSpace;
            _customHeadline = new HeadlineProvider("Custom", _headlinePrefab, _headlinePrefab.sizeDelta, null, false, null);
            
            
            _newSpaceProviders.Add(_newCustomSpaceProvider);
            
            // The experiences provider is an ExistingSpaceProvider, unlike its neighbours, and it
            // goes into _existingSpaceProviders instead of _newSpaceProviders.
            _newExperienceProvider = new ExistingSpaceProvider(
                this,
                GetTemplateSpaceCardPrefab(),
                _spaceListState,
                ExistingSpaceLaunchMenu,
                new List<string>() {"|sxr|procedurespace"},
                new List<string>(),
                SpaceThumbnailModifier,
                useRestrictions: true);
            
            _newExperienceProvider.OnEntriesUpdated += RefreshViewNewSpace;
            _experiencesHeadline = new HeadlineProvider("Experiences", _headlinePrefab, _headlinePrefab.sizeDelta, null, false, null);


            _existingSpaceProviders.Add(_newExperienceProvider);
            
            _newDefaultSpaceProvider = new NewSpaceProvider(
                GetNewSpaceCardPrefab(),
                _spaceListState,
                NewSpaceLaunchMenu,
                _missingThumbnailFallback,
                new List<string>() {"|sxr|sharedcommon"},
                TagDefinitions.TemplateLikeSpaces);
            
            _newDefaultSpaceProvider.OnEntriesUpdated += RefreshViewNewSpace;
            _defaultHeadline = new HeadlineProvider("Default", _headlinePrefab, _headlinePrefab.sizeDelta, null, false, null);
            
            
            _newSpaceProviders.Add(_newDefaultSpaceProvider);
		}
        
        /// <summary>
        /// Holds the custom and default new-space providers; it is cleared in OnDisable so a
        /// re-enable does not add duplicates.
        /// </summary>
        private readonly List<NewSpaceProvider> _newSpaceProviders = new List<NewSpaceProvider>();
        
#endregion

#region Saved space

        /// <summary>
        /// Contains only the experiences provider; the saved-page providers live in
        /// _savedSpaceProviders.
        /// </summary>
        private readonly List<ExistingSpaceProvider> _existingSpaceProviders = new List<ExistingSpaceProvider>();
        
        /// <summary>
        /// Parallel to _savedSpaceProviders: the headline at index i sits above the provider at
        /// index i, so both lists must grow together.
        /// </summary>
        private readonly List<HeadlineProvider> _savedSpaceHeadlines = new List<HeadlineProvider>();
        
        private readonly List<ExistingSpaceProvider> _savedSpaceProviders = new List<ExistingSpaceProvider>();

        /// <summary>
        /// Builds the Featured and Saved sections plus one template section per entry of
        /// TagDefinitions.DemoViewSpaces. Each template provider and its headline are appended in
        /// the same iteration, which keeps _templateHeadlines and _templateSpaceProviders
        /// index-aligned for RefreshView.
        /// </summary>
        private void SetupOpenSpaceProviders()
        {
            var featuredSpacesProvider = new ExistingSpaceProvider(
                this,
                GetExistingSpaceCardPrefab(),
                _spaceListState,
                ExistingSpaceLaunchMenu,
                new List<string> {"|sxr|workspacefeatured"},
                TagDefinitions.TemplateLikeSpaces,
                SpaceThumbnailModifier,
                useRestrictions: true);
            
            featuredSpacesProvider.OnEntriesUpdated += RefreshViewExisting;
            _savedSpaceProviders.Add(featuredSpacesProvider);
            _savedSpaceHeadlines.Add(new HeadlineProvider("Featured", _headlinePrefab, _headlinePrefab.sizeDelta, _featuredHeadlineImage, false, null));

            var savedSpaces = new ExistingSpaceProvider(
                this,
                GetExistingSpaceCardPrefab(),
                _spaceListState,
                ExistingSpaceLaunchMenu,
                new List<string>(),
                TagDefinitions.CommonExcludesPlusFavorites,
                SpaceThumbnailModifier, 
                useRestrictions: true);
            
            savedSpaces.OnEntriesUpdated += RefreshViewExisting;
            _savedSpaceProviders.Add(savedSpaces);
            _savedSpaceHeadlines.Add(new HeadlineProvider("Saved", _headlinePrefab, _headlinePrefab.sizeDelta, null, false, null));

            foreach (var templateType in TagDefinitions.DemoViewSpaces)
            {
                var templateSpaceProvider = new ExistingSpaceProvider(
                    this,
                    GetTemplateSpaceCardPrefab(),
                    _spaceListState,
                    ExistingSpaceLaunchMenu,
                    new List<string> {templateType},
                    new List<string>(),
                    SpaceThumbnailModifier,
                    useRestrictions: true
                );
                
                templateSpaceProvider.OnEntriesUpdated += RefreshViewTemplate;
                // The display name is looked up from the tag, so the headline text follows
                // TagDefinitions and is not hardcoded here.
                _templateHeadlines.Add(new HeadlineProvider(TagDefinitions.GetTemplateDisplayName(templateType), _headlinePrefab, _headlinePrefab.sizeDelta, null, false, null));
                _templateSpaceProviders.Add(templateSpaceProvider);
            }
        }
		
#endregion

#region Template space

        private readonly List<HeadlineProvider> _templateHeadlines = new List<HeadlineProvider>();

        private readonly List<ExistingSpaceProvider> _templateSpaceProviders = new List<ExistingSpaceProvider>();
		
#endregion
		
#region Join session

        /// <summary>
        /// Both live-session sources call UpdateLiveSessionCount when their empty state changes, so
        /// the published count always combines them. Planned meetings drive their own "no planned
        /// meetings" holder instead.
        /// </summary>
        private void SetupJoinSessionProvider()
        {
            _activeMeetingsProvider = new ActiveMeetingsProvider(GetMeetingCardPrefab(),_missingThumbnailFallback); 
            _activeMeetingsProvider.OnEntriesUpdated += RefreshViewSession;
            _activeMeetingsProvider.SessionListEmptyStateUpdated += UpdateLiveSessionCount;

            _plannedMeetingsProvider =
                    new PlannedMeetingsProvider(GetMeetingCardPrefab(),_missingThumbnailFallback); 
            _plannedMeetingsProvider.OnEntriesUpdated += RefreshViewPlanned;
            _plannedMeetingsProvider.SessionListEmptyStateUpdated += RefreshNoPlannedMeetingsHeaderState;
            
            // Receives the space provider lists by reference; it sees whatever
            // SetupNewSpaceProviders put into them and nothing added later.
            _sessionProvider = new SessionProvider(
                GetSessionEntryCardPrefab(),
                _newSpaceProviders,
                _existingSpaceProviders,
                _missingThumbnailFallback,
                _scannedEnvironmentThumbnail,
                _arSpaceThumbnail);

            _sessionProvider.OnEntriesUpdated += RefreshViewSession;
            _sessionProvider.SessionListEmptyStateUpdated += UpdateLiveSessionCount;
        }
        
        
        private SessionProvider _sessionProvider;
        private ActiveMeetingsProvider _activeMeetingsProvider;
        private PlannedMeetingsProvider _plannedMeetingsProvider;

#endregion

#region Training view providers
        
        /// <summary>
        /// Builds a separate set of meeting and session providers for the training page, so
        /// training entries refresh RefreshViewTraining without disturbing the Session page. The
        /// training-space loader is the only ExistingSpaceProvider created with useRestrictions set
        /// to false.
        /// </summary>
        private void SetupTrainingSpaceProviders()
        {
            _trainingCodeHeadline = new HeadlineProvider(
                "Enter training code", 
                _headlinePrefab, 
                _headlinePrefab.sizeDelta, 
                null, 
                false, 
                10);
            
            _trainingQRHeadline = new HeadlineProvider(
                "Scan training QR", 
                _headlinePrefab, 
                _headlinePrefab.sizeDelta, 
                null, 
                false, 
                10);
            
            // Opens the pin prompt without the close panel, whereas CheckUserSuggestedActions
            // opens it with showClosePanel set.
            _trainingCodeButtonProvider = new MainMenuButtonProvider(
                GetMainMenuCardPrefab(),
                "LMS CODE",
                "If you have a training code, use it here.",
                () => TogglePinPrompt(true),
                _crossPlatformSprites[4],
                true,
                _ => true,
                null);
            
            _trainingQrButtonProvider = new MainMenuButtonProvider(
                GetMainMenuCardPrefab(),
                title: "QR CODE",
                "If you have a QR code, scan it here.",
                StartQrCodeScanner,
                _handheldOnlySprites[2],
                _platformState.IsIOS || _platformState.IsOculusQuest,
                _ => true,
                null);
            
            _joinTrainingSpacesHeadline = new HeadlineProvider("Enter active training session", _headlinePrefab, _headlinePrefab.sizeDelta, null, false, null);
            _loadTrainingSpacesHeadline = new HeadlineProvider("Start new training session", _headlinePrefab, _headlinePrefab.sizeDelta, null, false, null);
            
            _activeMeetingsProviderTraining = new ActiveMeetingsProvider(GetMeetingCardPrefab(),_missingThumbnailFallback); 
            _activeMeetingsProviderTraining.OnEntriesUpdated += RefreshViewTraining;
            
            _joinTrainingSpacesProvider = new SessionProvider(
                GetSessionEntryCardPrefab(),
                _newSpaceProviders,
                _existingSpaceProviders,
                _missingThumbnailFallback,
                _scannedEnvironmentThumbnail,
                _arSpaceThumbnail);
            
            _joinTrainingSpacesProvider.OnEntriesUpdated += RefreshViewTraining;
            
            _loadtrainingSpacesProvider = new ExistingSpaceProvider(
                this,
                GetExistingSpaceCardPrefab(),
                _spaceListState,
                ExistingSpaceLaunchMenu,
                new List<string>() {"|sxr|workspacetraining"},
                TagDefinitions.TemplateLikeSpaces,
                SpaceThumbnailModifier,
                useRestrictions:false);
            
            _loadtrainingSpacesProvider.OnEntriesUpdated += RefreshViewTraining;
        }
        
        private HeadlineProvider _loadTrainingSpacesHeadline;
        private HeadlineProvider _joinTrainingSpacesHeadline;
        
        private SessionProvider _joinTrainingSpacesProvider;
        
        private MainMenuButtonProvider _trainingCodeButtonProvider;
        private MainMenuButtonProvider _trainingQrButtonProvider;
        
        private HeadlineProvider _trainingQRHeadline;
        private HeadlineProvider _trainingCodeHeadline;
        
        private ExistingSpaceProvider _loadtrainingSpacesProvider;
        
        private ActiveMeetingsProvider _activeMeetingsProviderTraining;
        
        
        
        /// <summary>
        /// Uses two empty tag lists, so filtering comes only from the provider itself together with
        /// useRestrictions.
        /// </summary>
        private void SetupOfflineSpaceProviders()
        {
	        _loadOfflineSpacesProvider = new ExistingSpaceProvider(
		        this,
		        GetExistingSpaceCardPrefab(),
		        _spaceListState,
		        ExistingSpaceLaunchMenu,
		        new List<string>(),
		        new List<string>(),
		        SpaceThumbnailModifier,
				useRestrictions:true);
	        
	        _loadOfflineSpacesProvider.OnEntriesUpdated += RefreshViewOffline;
	        
	        _offlineSpacesHeadline = new HeadlineProvider("Available experiences:", _headlinePrefab, _headlinePrefab.sizeDelta, null, false, null);
        }
        
        private ExistingSpaceProvider _loadOfflineSpacesProvider;
        
        private HeadlineProvider _offlineSpacesHeadline;
        
        
        /// <summary>
        /// Set while a kiosk flow runs; it stops CheckUserSuggestedActions from starting a second
        /// kiosk flow on a later reconnect.
        /// </summary>
        private bool _isKioskMode = false;

#endregion
        
        /// <summary>
        /// Static one-shot flag: the next RefreshView call forces TemplateSpace, then resets it,
        /// whatever mode was asked for.
        /// </summary>
        public static bool GoToTemplateFirst = false;

        /// <summary>
        /// Shown in place of the workspace and user names while OfflineMode is set.
        /// </summary>
        private const string OfflineBackendReplace = "Offline mode enabled";
        private const string OfflineNameReplace = "Log in to exit offline mode";

        /// <summary>
        /// State singletons resolved asynchronously in OnEnable; _inputState is only fetched on 2D
        /// platforms.
        /// </summary>
        private SynergyUserState _userState;
        private SynergyBackendUserSettings _userBackendState;
        private SpaceListState _spaceListState;
        private BrowserFrameState _browserFrameState;
		private PlatformState _platformState;
        private NavigationInputState _inputState;
		private MeetingsStateHolder _meetingsState;
        private AnchorAlignmentState _anchorAlignmentState;

        /// <summary>
        /// Static events, so listeners receive updates from any browser instance; the count is
        /// active meetings plus live sessions.
        /// </summary>
        public static event Action<int> OnLiveSessionCountUpdated;
        public static event Action<BrowserMode> OnBrowserModeChanged;
        
        
        //Private variables

        #region Browser Mode

        // converted to property TheBrowserMode
        private BrowserMode _browserMode = BrowserMode.MainMenu;

        /// <summary>
        /// The setter clears the search text when entering or leaving Session, and asks for a
        /// meeting fetch when leaving MainMenu or TrainingSpaces. For example, going from MainMenu
        /// to Session does both. The assignment and the OnBrowserModeChanged event happen even when
        /// the value is unchanged.
        /// </summary>
        private BrowserMode TheBrowserMode
        {
            get => _browserMode;
            set
            {
                if (_browserMode != value)
                {
                    if (value == BrowserMode.Session || _browserMode == BrowserMode.Session)
                    {
                        _searchField.text = "";
                    }

                    // Switches on the mode being left, because _browserMode is not reassigned
                    // until after this block.
                    switch (_browserMode)
                    {
                        case BrowserMode.MainMenu:
                        case BrowserMode.TrainingSpaces:
                            _meetingsState.CallbackHandler.FetchMeetings();
                            break;
                    }
                }
                
                _browserMode = value;
                OnBrowserModeChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Modes for which RefreshView asks the frame state to show the sidebar.
        /// </summary>
        private List<BrowserMode> _sideBarPages = new List<BrowserMode>() {
	        BrowserMode.TrainingSpaces,
	        BrowserMode.TemplateSpace,
        };

        #endregion
		
		/// <summary>
		/// Non-null while the planned-meeting popup is open; this stops a second popup from
		/// stacking on top of it.
		/// </summary>
		private Synergy.Modules.PopupSystem.SynergyPopup _meetingNotifyPopup;
        private bool _initialized = false;

        #region Subscribtion

        /// <summary>
        /// Picks the starting mode from the permission check, hooks up the buttons and builds
        /// _browserPages. ShowBrowserPage indexes that map, so it has to exist before any view
        /// refresh.
        /// </summary>
        private void Start()
        {
            // Casts a raw enum value, so this depends on the numeric order of BrowserMode.
            _browserMode = (BrowserMode)(PermissionManager.AuthorOrHigher() ? 4 : 6);


            _toggleableNewSessionBar.Setup(this);
            _toggleableLiveSessionBar.Setup(this);
            _toggleableTrainingSessionBar.Setup(this);
            
            _logoutBtn.onClick.AddListener(DoLogout);
            _searchOpenButton.onClick.AddListener(OnSearchBtnClick);
            _searchCloseButton.onClick.AddListener(OnSearchCloseClick);
            
            _btnBackFromNewSession.onClick.AddListener(BackoutToMainMenu);
            _btnBackFromLiveSession.onClick.AddListener(BackoutToMainMenu);
            _btnBackFromTrainingSpace.onClick.AddListener(BackoutToMainMenu);
            
            // Session and Planned share one page object, as do NewSpace with ExistingSpace and
            // TemplateSpace with TrainingSpaces; ShowBrowserPage relies on this.
            _browserPages = new Dictionary<BrowserMode, BrowserPageSetup>()
            {
	            {
		            BrowserMode.MainMenu, new BrowserPageSetup() { PageGameObject = _mainMenuMode, HasSearchAndSortBar = false }
	            },
	            {
		            BrowserMode.NewSpace, new BrowserPageSetup() { PageGameObject = _newSpaceMode, HasSearchAndSortBar = true }
	            },
	            {
		            BrowserMode.ExistingSpace, new BrowserPageSetup() { PageGameObject = _newSpaceMode, HasSearchAndSortBar = true }
	            },
	            {
		            BrowserMode.TemplateSpace, new BrowserPageSetup() { PageGameObject = _trainingSpaceMode, HasSearchAndSortBar = true }
	            },
	            {
		            BrowserMode.Session, new BrowserPageSetup() { PageGameObject = _joinSessionMode, HasSearchAndSortBar = false }
	            },
	            {
					BrowserMode.Planned, new BrowserPageSetup() { PageGameObject = _joinSessionMode, HasSearchAndSortBar = false }
				},
              {
		            BrowserMode.TrainingSpaces, new BrowserPageSetup() { PageGameObject = _trainingSpaceMode, HasSearchAndSortBar = true }
	            },
	            {
		            BrowserMode.OfflineSpace, new BrowserPageSetup() { PageGameObject = _offlineSpaceMode, HasSearchAndSortBar = true }
	            }

            };
        }
        
        /// <summary>
        /// Every await must finish before the subscriptions below are made. Until then the state
        /// fields stay null, which SetupProviders checks for.
        /// </summary>
        private async void OnEnable()
        {
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            _spaceListState = await SynergyStateManager.GetSingletonAsync<SpaceListState>(this);
            _userBackendState = await SynergyStateManager.GetSingletonAsync<SynergyBackendUserSettings>(this);
			_platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
			_meetingsState = await SynergyStateManager.GetSingletonAsync<MeetingsStateHolder>(this);
			_anchorAlignmentState = await SynergyStateManager.GetSingletonAsync<AnchorAlignmentState>(this);

            // NavigationInputState is only used by HandleNavigationLock, which also returns early
            // on non-2D platforms, so the field can stay null elsewhere.
            if (_platformState.Is2dPlatform)
            {
                _inputState = await SynergyStateManager.GetSingletonAsync<NavigationInputState>(this);
            }
            
            SynergyStateManager.Subscribe<SessionBrowser>(this, CheckIfDisplayNameIsEmpty, _userBackendState.UserDisplayName);
            SynergyStateManager.Subscribe<SessionBrowser>(this, RefreshUserNameText, _userState.UserOrganizationInfo);
            SynergyStateManager.Subscribe<SessionBrowser>(this, DisplaySpaceListError, _spaceListState.LatestSpaceListError);
            SynergyStateManager.Subscribe<SessionBrowser>(this, SpaceAvailability, _spaceListState.SpaceAvailable);
            SynergyStateManager.Subscribe<SessionBrowser>(this, NetworkStateChange, _userState.ConnectionState);
            SynergyStateManager.Subscribe<SessionBrowser>(this, UserLoginStateChanged, _userState.UserLoginState);
            SynergyStateManager.Subscribe<SessionBrowser>(this, MeetingNotifyStatusChanged, _meetingsState.ShouldNotifyUser);
            // A second handler on ConnectionState, so providers get created the first time the
            // connection state reaches the required level.
            SynergyStateManager.Subscribe<SessionBrowser>(this, SetupProviders, _userState.ConnectionState);
            SynergyStateManager.Subscribe<SessionBrowser>(this, OnSelectedWorkSpaceChanged, _userState.SelectedWorkSpace);
        }

        /// <summary>
        /// Runs at most once per enable, and only when connected and synced; later connection
        /// changes return at the guard. Provider setup order matters, because the session providers
        /// and the JOIN card take objects created by earlier steps. The frame must be initialised
        /// before its State is read, and the sort subscription makes any sort change rebuild the
        /// current view.
        /// </summary>
        private void SetupProviders()
        {
            // Compares enum values, so every state ordered at or above LoggedInAndSynched passes.
            if (_initialized || _userState == null || _userState.ConnectionState.Value < SynergyUserState.NetworkState.LoggedInAndSynched)
            {
                return;
            }
            
            _initialized = true;
            
            SetupNewSpaceProviders();
            SetupOpenSpaceProviders();
            SetupJoinSessionProvider();
            SetupTrainingSpaceProviders();
            SetupMainMenuProviders();
            SetupOfflineSpaceProviders();
            
            if (_searchField != null)
            {
                _searchField.onValueChanged.AddListener(OnSearchValueChanged);
            }
            
            _browserFrame.Init();
            _sideBar.Init();
            _browserFrameState = _browserFrame.State;
            _sessionSortDropdown.Setup(_browserFrameState);
            _browserFrameState.CallbackHandler.SetSortMode(ThumbnailSortMode.Name, true);
            
            // RefreshTriggered fires on either sort mode or sort direction changes.
            SynergyStateManager.Subscribe<SessionBrowser>(this, RefreshTriggered, _browserFrameState.SortMode, _browserFrameState.SortSmallestFirst);
            
            RefreshBackendText();
            RefreshView(TheBrowserMode);
            CheckAndShowUpgradeVersionMessage();
        }

        /// <summary>
        /// Reacts only when the flag becomes true. The popup is skipped if one is already open, if
        /// the user is on a session, planned, training or offline page, if training mode is on, or
        /// if not fully synced. The flag is reset to false in every case that gets past the first
        /// check, so a suppressed notification is dropped instead of being shown later.
        /// </summary>
        private void MeetingNotifyStatusChanged()
        {
            if(!_meetingsState.ShouldNotifyUser.Value)
            {
                return;
            }
            
            if (_meetingNotifyPopup == null && (TheBrowserMode != BrowserMode.Session && TheBrowserMode != BrowserMode.Planned && TheBrowserMode != BrowserMode.TrainingSpaces && TheBrowserMode != BrowserMode.OfflineSpace) && !_userState.InTrainingMode && _userState.ConnectionState.Value == SynergyUserState.NetworkState.LoggedInAndSynched)
            {

                var popupContent = new RequestPopupSettings
                {
                    Header = "Planned session available",
                    Message = "Navigate to live sessions overview?",
                    Sprite = _meetingNotifyPopupIcon,
                    BlockingBackgroundSettings = new BlockingBackgroundSettings()
                    {
                        DisplayBlockingBackground = true,
                    },
                    Buttons = new List<PopupButton>()
                    {
                        new PopupButton("Explore sessions", () =>
                        {
                            // "Explore sessions" goes to the planned tab; the field is cleared
                            // here as well as in OnPopupClose.
                            PlannedSessionClicked();
                            _meetingNotifyPopup = null;
                        }),
                        new PopupButton("Not now")
                    },
                };

                // In VR the popup is placed inside the browser's own canvas with a custom
                // backdrop, instead of using the default parent.
                if(_platformState.IsVR)
                {
                    popupContent.ParentTransform = GetComponentInChildren<Canvas>().transform;
                    popupContent.BlockingBackgroundSettings.OffsetMax = new Vector2(0, -35);
                    popupContent.BlockingBackgroundSettings.OverrideBlockingSprite = _meetingNotifyPopupBackdrop;
                }

                _meetingNotifyPopup = PopupManager.Instance.CallRequestPopup(popupContent);
                // Clears the field when the popup closes by any path, so the next notification can
                // open a new one.
                _meetingNotifyPopup.OnPopupClose += (popup) =>
                {
                    _meetingNotifyPopup = null;
                };
            }
            
            _meetingsState.ShouldNotifyUser.Set(false);
        }

        /// <summary>
        /// Only the logged-out and invalid-login states act here; they refresh both name labels and
        /// return the browser to the main menu.
        /// </summary>
        private void UserLoginStateChanged()
        {
            if(_userState.UserLoginState.Value == SynergyUserState.LoginState.LoggedOut || _userState.UserLoginState.Value == SynergyUserState.LoginState.InvalidLogin)
            {
                RefreshUserNameText();
                RefreshBackendText();
                ResetToInitialView();
            }
        }
	    #endregion

        /// <summary>
        /// iOS picks between the iPhone and the other iOS prefab; every other platform uses the
        /// generic main-menu prefab.
        /// </summary>
        private RectTransform GetMainMenuCardPrefab()
        {
            return (bool) _platformState.IsIOS 
                ? (bool) _platformState.IsIphone 
                    ? _iphoneMainMenuButtonPrefab 
                    : _iosMainMenuButtonPrefab
            : _mainMenuButtonPrefab;
        }
        
        private RectTransform GetMeetingCardPrefab()
        {
            return (bool) _platformState.IsIphone 
                ? _iphoneActiveMeetingEntryPrefab 
                : _activeMeetingEntryPrefab;
        }

        private RectTransform GetNewSpaceCardPrefab()
        {
            return (bool) _platformState.IsIphone 
                ? _iphoneNewSpaceEntryPrefab 
                : _newSpaceEntryPrefab;
        }
        
        private RectTransform GetTemplateSpaceCardPrefab()
        {
            return (bool) _platformState.IsIphone 
                ? _iphoneTemplateSpaceEntryPrefab 
                : _templateSpaceEntryPrefab;
        }
        
        private RectTransform GetExistingSpaceCardPrefab()
        {
            return (bool) _platformState.IsIphone 
                ? _iphoneExistingSpaceEntryPrefab 
                : _existingSpaceEntryPrefab;
        }
        
        private RectTransform GetSessionEntryCardPrefab()
        {
            return (bool) _platformState.IsIphone 
                ? _iphoneSessionEntryPrefab 
                : _sessionEntryPrefab;
        }
		
        private void Update()
        {
        }

        /// <summary>
        /// Called by the space providers to pick a placeholder. An AR tag wins: a file with both
        /// physical and AR tags gets _arSpaceThumbnail. A file with only physical tags gets
        /// _scannedEnvironmentThumbnail. In both of these cases the file reference is set to null
        /// through the ref parameter. A null file, or one with neither kind of tag, gets
        /// _missingThumbnailFallback and keeps its file reference.
        /// </summary>
        private void SpaceThumbnailModifier(ref Sprite placeHolderthumbnail, ref BackendFileInfo thumbnailHoldingFile)
        {
	        var fileTags = thumbnailHoldingFile?.tags;

	        // The null test comes first, so fileTags is only read when a file exists.
	        var physicalScan =
		        thumbnailHoldingFile is not null
		        && TagDefinitions.ContainsPhysicalTags.Any(tag => fileTags.Contains(tag))
		        && !TagDefinitions.ContainsARTags.Any(tag => fileTags.Contains(tag));
	        
	        var placedAr = 
		        thumbnailHoldingFile is not null
		        && TagDefinitions.ContainsARTags.Any(tag => fileTags.Contains(tag));
	        
	        
	        if (physicalScan || placedAr)
	        {
		        placeHolderthumbnail = physicalScan ? _scannedEnvironmentThumbnail : _arSpaceThumbnail;
		        thumbnailHoldingFile = null;
	        }
	        else
	        {
		        placeHolderthumbnail = _missingThumbnailFallback;
	        }
        }

        #region RefreshViews
        
        /// <summary>
        /// Closes search before the mode change so the field is empty when the main menu is drawn.
        /// </summary>
        public void ResetToInitialView()
        {
            CloseSearch();

            TheBrowserMode = BrowserMode.MainMenu;
            
            RefreshView(TheBrowserMode);
        }

        private void RefreshTriggered()
        {
            RefreshView(TheBrowserMode);
        }

        /// <summary>
        /// A workspace switch refreshes both empty-state holders, because their counts come from
        /// providers whose content may belong to the previous workspace.
        /// </summary>
        private void OnSelectedWorkSpaceChanged()
        {
            UpdateLiveSessionCount();
            RefreshNoPlannedMeetingsHeaderState();
        }

        /// <summary>
        /// Example: 2 active meetings plus 3 live sessions publishes 5 and hides the "no live
        /// meetings" holder. While either provider is null, 0 is published and the holder is shown.
        /// </summary>
        private void UpdateLiveSessionCount()
        {
	        var noResult = true;
			int resultingCount = 0;
			if (_activeMeetingsProvider != null && _sessionProvider != null)
			{
				resultingCount = _activeMeetingsProvider.EntryCount + _sessionProvider.LiveSessionCount;
				noResult = resultingCount == 0;
			}
			
			OnLiveSessionCountUpdated?.Invoke(resultingCount);
			RefreshNoLiveMeetingsTextHolder(noResult);
		}
		
		private void RefreshNoLiveMeetingsTextHolder(bool active)
		{
			_noLiveMeetingsTextHolder.gameObject.SetActive(active);
		}

		private void RefreshNoPlannedMeetingsHeaderState()
		{
			var noResult = true;
			if (_plannedMeetingsProvider != null)
			{
				noResult = _plannedMeetingsProvider.EntryCount == 0;
			}
			_noPlannedMeetingsTextHolder.gameObject.SetActive(noResult);
		}

		#region View Refresh Callbacks
		/// <summary>
		/// Unlike the menu-card callbacks, this sets the mode itself before refreshing and logs the
		/// category name with the analytics event.
		/// </summary>
		public void SetViewThroughButton(BrowserMode view)
        {
	        TheBrowserMode = view;
            RefreshView(TheBrowserMode);
            
            new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
            {
                { "Action", "SelectCategory" },
                { "Category", TheBrowserMode.ToString() },
            });
        }
		
		/// <summary>
		/// Provider callbacks; each names its own page, so RefreshView ignores updates that arrive
		/// while a different page is shown.
		/// </summary>
		void RefreshViewSession() => RefreshView(BrowserMode.Session);
		void RefreshViewPlanned() => RefreshView(BrowserMode.Planned);
		void RefreshViewTemplate() => RefreshView(BrowserMode.TemplateSpace);
		void RefreshViewExisting() => RefreshView(BrowserMode.ExistingSpace);
        void RefreshViewTraining() => RefreshView(BrowserMode.TrainingSpaces);
        void RefreshViewOffline() => RefreshView(BrowserMode.OfflineSpace);
        void RefreshViewNewSpace() => RefreshView(BrowserMode.NewSpace);
		#endregion
		
		#region Menu Callbacks
		/// <summary>
		/// Shows the page objects and tab state directly, without assigning TheBrowserMode.
		/// </summary>
		private void LiveSessionClicked()
		{
			ShowBrowserPage(BrowserMode.Session); 
			_toggleableLiveSessionBar.GoToActive();
            
			new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
			{
				{ "Action", "ShowActiveSessionPressed" }
			});
		}
		
		private void PlannedSessionClicked()
		{
			ShowBrowserPage(BrowserMode.Planned);
			_toggleableLiveSessionBar.GoToPlanned();
			
			new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
			{
				{ "Action", "ShowPlannedSessionPressed" }
			});
		}
		
		private void NewMeetingClicked()
        {
            ShowBrowserPage(BrowserMode.NewSpace);
            _toggleableNewSessionBar.GoToNew();
            
            new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
            {
                { "Action", "NewMeetingPressed" }
            });
        }

		private void SavedMeetingClicked()
		{
			ShowBrowserPage(BrowserMode.ExistingSpace);
			_toggleableNewSessionBar.GoToSaved();
			
			new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
			{
				{ "Action", "SavedMeetingPressed" }
			});
		}
		
		private void TrainingMenuClicked()
        {
            NavigateTrainingMenu();
            
            new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
            {
                { "Action", "TrainingSpacePressed" }
            });
        }

        /// <summary>
        /// Shared by the training card and CheckUserSuggestedActions, which sends non-authors and
        /// start-in-training workspaces here.
        /// </summary>
        private void NavigateTrainingMenu()
        {
            ShowBrowserPage(BrowserMode.TrainingSpaces);
            _toggleableTrainingSessionBar.GoToTraining();
        }

        /// <summary>
        /// Changes mode through the property so its side effects run, then reloads the space list
        /// for the offline provider.
        /// </summary>
        private void NavigateOfflineMenu()
        {
            TheBrowserMode = BrowserMode.OfflineSpace;
            RefreshView(TheBrowserMode);
            
            _spaceListState.CallbackHandler.UserRequestReloadOfSpaceList();
        }
        
        /// <summary>
        /// Hands the new-physical-space flow to the user flow state instead of opening a browser
        /// page.
        /// </summary>
        private void CreateNewArSessionClicked()
        {
	        _userState.UserFlowState.Set(SynergyUserState.FlowState.NewArSpace);
        }
		#endregion

		private void BackoutToMainMenu()
		{
			TheBrowserMode = BrowserMode.MainMenu;
			RefreshView(TheBrowserMode);
		}
		
		/// <summary>
		/// Subscriptions are cleared first, even when providers were never built. Every provider is
		/// then unsubscribed and disposed, and the shared lists are cleared. This matters because
		/// SetupProviders adds to the same lists again on the next enable. Resetting _initialized
		/// lets that setup run again.
		/// </summary>
		private void OnDisable()
        {
            SynergyStateManager.ClearAllSubscriptions(this);

            if (!_initialized)
            {
                return;
            }
            _initialized = false;
            
            // Nulling these fields makes UpdateLiveSessionCount and
            // RefreshNoPlannedMeetingsHeaderState fall back to their empty results until they are
            // recreated.
            if (_activeMeetingsProvider != null)
            {
                _activeMeetingsProvider.OnEntriesUpdated -= RefreshViewSession;
                _activeMeetingsProvider.SessionListEmptyStateUpdated -= UpdateLiveSessionCount;
                _activeMeetingsProvider.Dispose();
                _activeMeetingsProvider = null;
            }
			
            if(_plannedMeetingsProvider != null)
            {
                _plannedMeetingsProvider.OnEntriesUpdated -= RefreshViewPlanned;
                _plannedMeetingsProvider.SessionListEmptyStateUpdated -= RefreshNoPlannedMeetingsHeaderState;
                _plannedMeetingsProvider.Dispose();
                _plannedMeetingsProvider = null;
            }

            if (_activeMeetingsProviderTraining != null)
            {
                _activeMeetingsProviderTraining.OnEntriesUpdated -= RefreshViewTraining;
                _activeMeetingsProviderTraining.Dispose();
                _activeMeetingsProviderTraining = null;
            }
            
            if (_sessionProvider != null)
            {
                _sessionProvider.OnEntriesUpdated -= RefreshViewSession;
                _sessionProvider.SessionListEmptyStateUpdated -= UpdateLiveSessionCount;
                _sessionProvider.Dispose();
                _sessionProvider = null;
            }
			
            if(_joinTrainingSpacesProvider != null)
            {
	            _joinTrainingSpacesProvider.OnEntriesUpdated -= RefreshViewTraining;
	            _joinTrainingSpacesProvider.Dispose();
	            _joinTrainingSpacesProvider = null;
            }

            if (_loadtrainingSpacesProvider != null)
            {
	            _loadtrainingSpacesProvider.OnEntriesUpdated -= RefreshViewTraining;
	            _loadtrainingSpacesProvider.Dispose();
            }
			
            if (_loadOfflineSpacesProvider != null)
            {
	            _loadOfflineSpacesProvider.OnEntriesUpdated -= RefreshViewOffline;
	            _loadOfflineSpacesProvider.Dispose();
            }
			
			foreach (var provider in _templateSpaceProviders)
			{
				if (provider == null)
				{
					continue;
				}
				
				provider.OnEntriesUpdated -= RefreshViewTemplate;
                provider.Dispose();
			}
			_templateSpaceProviders.Clear();
			foreach (var headlineProvider in _templateHeadlines)
			{
				if (headlineProvider == null)
				{
					continue;
				}

				headlineProvider.Dispose();
			}
			_templateHeadlines.Clear();
			
			// _existingSpaceProviders only holds the experiences provider, which was subscribed to
			// RefreshViewNewSpace, so that handler is the one removed.
			if(_existingSpaceProviders != null)
			{
				foreach (var space in _existingSpaceProviders)
				{
					if (space == null)
					{
						continue;
					}
					
					space.OnEntriesUpdated -= RefreshViewNewSpace;
					space.Dispose();
				}
				
				_existingSpaceProviders.Clear();
			}
			
			if(_savedSpaceProviders != null)
			{
				foreach (var space in _savedSpaceProviders)
				{
					space.OnEntriesUpdated -= RefreshViewExisting;
					space.Dispose();
				}
				
				_savedSpaceProviders.Clear();
			}
			
			foreach (var headlineProvider in _savedSpaceHeadlines)
			{
				if (headlineProvider == null)
				{
					continue;
				}

				headlineProvider.Dispose();
			}
			_savedSpaceHeadlines.Clear();
			
			if(_newSpaceProviders != null)
			{
				foreach (var space in _newSpaceProviders)
				{
					space.OnEntriesUpdated -= RefreshViewNewSpace;
					space.Dispose();
				}
				
				_newSpaceProviders.Clear();
			}
			
			// These three headlines are not in any list, so they are disposed one by one.
			_customHeadline.Dispose();
			_experiencesHeadline.Dispose();
			_defaultHeadline.Dispose();
			
			if (_searchField != null)
			{
				_searchField.onValueChanged.RemoveListener(OnSearchValueChanged);
			}
			
			if (_sessionSortDropdown != null)
			{
				_sessionSortDropdown.Cleanup();
			}
			
			_browserFrame.Cleanup();
			_sideBar.Cleanup();
        }
        #endregion
        
        /// <summary>
        /// Reads the field text instead of the argument; both hold the same value when called from
        /// onValueChanged.
        /// </summary>
        private void OnSearchValueChanged(string arg0)
        {
            if (_browserFrame != null)
            {
                _browserFrame.State.CallbackHandler?.SetSearchString(_searchField.text);
            }
        }
        
        /// <summary>
        /// Rebuilds both frames for the current mode. It does nothing before initialisation, and
        /// nothing when modeRefreshed differs from the shown mode, which is how provider callbacks
        /// for hidden pages are filtered out. A pending GoToTemplateFirst overrides both the
        /// argument and the current mode.
        /// </summary>
        private void RefreshView(BrowserMode modeRefreshed)
        {
	        if (!_initialized)
	        {
		        return;
	        }
	        
	        if (GoToTemplateFirst)
	        {
		        TheBrowserMode = modeRefreshed = BrowserMode.TemplateSpace;
		        GoToTemplateFirst = false;
	        }

	        if (modeRefreshed != TheBrowserMode)
	        {
		        return;
	        }
	        
	        // The user menu is closed on every rebuild, including rebuilds triggered by provider
	        // updates.
	        _userMenuScript.CloseMenu(true);

	        var justShowMainMenuButtons = TheBrowserMode == BrowserMode.MainMenu;
	        var showSessionCountdown = TheBrowserMode is BrowserMode.Session or BrowserMode.Planned;
	        var showTrainingCountdown = TheBrowserMode is BrowserMode.TrainingSpaces or BrowserMode.TemplateSpace;
	        
	        ShowBrowserPage(TheBrowserMode);
            
	        // Three layout cases (iPhone, other 2D platforms, everything else), each with one top
	        // offset for the main menu and another for list pages.
	        if (_platformState.IsIphone)
	        {
		        _listRectHolder.offsetMax = justShowMainMenuButtons ? new Vector2(0, -40) : new Vector2(0, -180);
	        }
	        else if (_platformState.Is2dPlatform)
	        {
		        _listRectHolder.offsetMax = justShowMainMenuButtons ? new Vector2(0, -310) : new Vector2(0, -470);
	        }
	        else
	        {
		        _listRectHolder.offsetMax = justShowMainMenuButtons ? new Vector2(0, 110) : new Vector2(0, -50);
	        }
            
	        // Session and Planned use the live-session bar and hide the start-new-session panel.
	        // Training and template pages use the training bar. Every other mode uses the
	        // new-session bar.
	        if (showSessionCountdown)
	        {
		        _startNewSessionLayout.gameObject.SetActive(false);
		        
		        _toggleableLiveSessionBar.ReflectStateToSessionButtons(TheBrowserMode);
	        }
	        else if (showTrainingCountdown)
	        {
		        _toggleableTrainingSessionBar.ReflectStateToSessionButtons(TheBrowserMode);
	        }
	        else
	        {
		        _toggleableNewSessionBar.ReflectStateToSessionButtons(TheBrowserMode);
	        }
	        
	        // If the frame refuses to start a layout, the method returns before any provider is
	        // added; the sidebar has already begun its own layout by then.
	        var layoutStarted = _browserFrame.BeginLayout();
	        _sideBar.BeginLayout();
	        
	        if (!layoutStarted)
	        {
		        return;
	        }
	        
	        // Default empty-list text; some cases below replace it, and the session cases clear it
	        // so their own empty-state holders are used instead.
	        _browserFrame.NoContentMessage = "No content of this type found";
	        
	        switch (TheBrowserMode)
	        {
		        // Cards appear in the order added, with the newline provider splitting them into
		        // two rows of three after OPEN.
		        case BrowserMode.MainMenu:
			        _browserFrame.AddProvider(_newSpaceButtonProvider);
			        _browserFrame.AddProvider(_newArSpaceButtonProvider);
			        _browserFrame.AddProvider(_openSpaceButtonProvider);
			        _browserFrame.AddProvider(_mainMenuNewlineProvider);
			        _browserFrame.AddProvider(_joinSessionButtonProvider);
			        _browserFrame.AddProvider(_openTrainingSpaceButtonProvider);
			        _browserFrame.AddProvider(_qrCodeButtonProvider);
			        break;

		        case BrowserMode.Session:
			        _browserFrame.NoContentMessage = "";
			        _browserFrame.AddProvider(_activeMeetingsProvider);
			        _browserFrame.AddProvider(_sessionProvider);
			        break;
			        
		        case BrowserMode.Planned:
			        _browserFrame.NoContentMessage = "";
			        _browserFrame.AddProvider(_plannedMeetingsProvider);
			        break;

		        case BrowserMode.NewSpace:

			        _browserFrame.AddProvider(_customHeadline);
			        _browserFrame.AddProvider(_newCustomSpaceProvider);
			        
			        _browserFrame.AddProvider(_experiencesHeadline);
			        _browserFrame.AddProvider(_newExperienceProvider);
			        
			        _browserFrame.AddProvider(_defaultHeadline);
			        _browserFrame.AddProvider(_newDefaultSpaceProvider);
			        
                    break;

		        case BrowserMode.ExistingSpace:
			        // Requests space list data before the providers re-filter, then adds each
			        // headline with its provider by shared index.
			        _spaceListState.CallbackHandler.AdditiveRequestOfSpaceList();

			        for (var i = 0; i < _savedSpaceProviders.Count; i++)
			        {
				        var spaceProvider = _savedSpaceProviders[i];
				        
				        spaceProvider.RefreshFiltering();
				        _browserFrame.AddProvider(_savedSpaceHeadlines[i]);
				        _browserFrame.AddProvider(spaceProvider);
			        }
			        
			        break;

		        case BrowserMode.TemplateSpace:
			        _spaceListState.CallbackHandler.LazyRequestOfSpaceList();

			        for (var i = 0; i < _templateSpaceProviders.Count; i++)
			        {
				        _browserFrame.AddProvider(_templateHeadlines[i]);
				        _browserFrame.AddProvider(_templateSpaceProviders[i]);
			        }
			        
			        // The LMS-code pair is shown only when app settings exist and lmsEnabled is
			        // true; the QR pair is always added.
			        if (_userState?.AppSettings?.Value is not null && (bool)_userState.AppSettings.Value.lmsEnabled)
			        {
				        _sideBar.AddProvider(_trainingCodeHeadline);
				        _sideBar.AddProvider(_trainingCodeButtonProvider);
			        }
			        _sideBar.AddProvider(_trainingQRHeadline);
			        _sideBar.AddProvider(_trainingQrButtonProvider);
			        break;

		        case BrowserMode.TrainingSpaces:
			        _spaceListState.CallbackHandler.AdditiveRequestOfSpaceList();
			        _browserFrame.NoContentMessage = "No spaces are marked as training spaces";
			        if (_userState?.AppSettings?.Value is not null && (bool)_userState.AppSettings.Value.lmsEnabled)
			        {
				        _sideBar.AddProvider(_trainingCodeHeadline);
				        _sideBar.AddProvider(_trainingCodeButtonProvider);
			        }
			        _sideBar.AddProvider(_trainingQRHeadline);
			        _sideBar.AddProvider(_trainingQrButtonProvider);
			        _browserFrame.AddProvider(_joinTrainingSpacesHeadline);
			        _browserFrame.AddProvider(_joinTrainingSpacesProvider);
			        _browserFrame.AddProvider(_activeMeetingsProviderTraining);
			        _browserFrame.AddProvider(_loadTrainingSpacesHeadline);
			        _browserFrame.AddProvider(_loadtrainingSpacesProvider);
			        break;
			        
		        case BrowserMode.OfflineSpace:
					_spaceListState.CallbackHandler.LazyRequestOfSpaceList();
			        _browserFrame.NoContentMessage = "No offline spaces can be found";
			        _browserFrame.AddProvider(_offlineSpacesHeadline);
			        _browserFrame.AddProvider(_loadOfflineSpacesProvider);
			        break;
		        default:
			        Debug.LogError("Unhandled browser mode " + TheBrowserMode);
			        break;
	        }
	        
	        _browserFrame.EndLayout();
	        _sideBar.EndLayout();
	        
	        // Null-conditional because the frame state is only assigned in SetupProviders; the
	        // sidebar is shown only for modes in _sideBarPages.
	        _browserFrameState?.CallbackHandler.ToggleSidebar(_sideBarPages.Contains(TheBrowserMode));
	        
	        ChangeSortLayout(TheBrowserMode);
	        CheckIfDisplayNameIsEmpty();
	        RefreshBackendText();
        }

        /// <summary>
        /// Maps a browser mode to the page object it shows and whether that page needs the search
        /// and sort bar.
        /// </summary>
        private class BrowserPageSetup
        {
	        public GameObject PageGameObject { get; set; }
	        public bool HasSearchAndSortBar { get; set; }
        }
        
        private Dictionary<BrowserMode, BrowserPageSetup> _browserPages;

        /// <summary>
        /// Deactivates every page before activating the requested one. Because some modes share a
        /// page object, the shared page stays active when it is the target. Browser training mode
        /// is set only for TrainingSpaces, while the user's InTrainingMode also covers
        /// TemplateSpace.
        /// </summary>
        private void ShowBrowserPage(BrowserMode browserMode)
        {
	        foreach (var browserPage in _browserPages.Values)
	        {
		        browserPage.PageGameObject.SetActive(false);
	        }
	        
	        _browserPages[browserMode].PageGameObject.SetActive(true);
	        _searchAndSortBar.SetActive(_browserPages[browserMode].HasSearchAndSortBar);
            
	        _browserFrameState?.TrainingMode.Set(browserMode == BrowserMode.TrainingSpaces);
	        _userState.InTrainingMode.Set(browserMode == BrowserMode.TrainingSpaces || browserMode == BrowserMode.TemplateSpace);
            _browserFrame.StopScrollMovement();
        } 

        /// <summary>
        /// Session offers three sort options and all space modes offer two. Planned matches no
        /// case, so an empty list is passed to the dropdown.
        /// </summary>
        public void ChangeSortLayout(BrowserMode mode)
        {
	        var sortModesList = new List<ThumbnailSortDropdown.SortModeDescription>();
	        switch (mode)
	        {
		        case BrowserMode.Session:
					sortModesList = new List<ThumbnailSortDropdown.SortModeDescription>
					{
						new ("Recently created", ThumbnailSortMode.LastModified, false, _sortIconLastModified),
						new ("Meeting title", ThumbnailSortMode.Name, true, _sortIconTitle),
						new ("Host name", ThumbnailSortMode.HostName, true, _sortIconHostName),
					};
					break;
				
		        case BrowserMode.NewSpace:
		        case BrowserMode.ExistingSpace:
		        case BrowserMode.TemplateSpace:
		        case BrowserMode.MainMenu:
		        case BrowserMode.TrainingSpaces:
		        case BrowserMode.OfflineSpace:
			        sortModesList = new List<ThumbnailSortDropdown.SortModeDescription>
			        {
				        new ("Space name", ThumbnailSortMode.Name, true, _sortIconTitle),
				        new ("Last modified", ThumbnailSortMode.LastModified, false, _sortIconLastModified),
			        };
			        break;
	        }
	        
	        _sessionSortDropdown.ChangeSortLayout(sortModesList);
        }

        /// <summary>
        /// Only the three listed errors produce a popup, placed under the browser frame; any other
        /// error value shows nothing.
        /// </summary>
        private void DisplaySpaceListError()
        {
            var displayError = false;
            var errorMsg = "";
            switch (_spaceListState.LatestSpaceListError.Value)
            {
                case SpaceListState.SpaceListError.DeleteFailed:
                    displayError = true;
                    errorMsg = "Delete space failed";
                    break;
                case SpaceListState.SpaceListError.CloneFailed:
                    displayError = true;
                    errorMsg = "Duplicate space failed";
                    break;
                case SpaceListState.SpaceListError.SetStateFailed:
                    displayError = true;
                    errorMsg = "Could not update space state";
                    break;
                default:
                    displayError = false;
                    break;
            }
            
            var popupButtons = new List<PopupButton>() 
            {  new PopupButton("Ok")};
            
            if (displayError)
                PopupManager.Instance.CallRequestPopup(new RequestPopupSettings
                {
                    Header = "Error",
                    Message = errorMsg,
                    MessageType = PopupManager.MessageType.Error,
                    Buttons = popupButtons,
					ParentTransform = _browserFrame.transform
                });
        }

        /// <summary>
        /// The list occluder is visible only while the space list is in the GettingResource state.
        /// </summary>
        private void SpaceAvailability()
        {
            _listOccluder.SetActive(_spaceListState.SpaceAvailable.Value == Availability.GettingResource);
        }

        /// <summary>
        /// Runs on every connection change. The navigation lock is updated first. Suggested actions
        /// are checked after a sync, an out-of-sync state reloads the list and returns to the main
        /// menu, and the pin prompt is closed whenever the user is not logged in, is offline or
        /// failed to log in.
        /// </summary>
        private void NetworkStateChange()
        {
            HandleNavigationLock();
            if(_userState.ConnectionState == SynergyUserState.NetworkState.LoggedInAndSynched)
            {
                CheckUserSuggestedActions();
            }
            
            if(_userState.ConnectionState == SynergyUserState.NetworkState.OutOfSynch)
            {
                _spaceListState.CallbackHandler.UserRequestReloadOfSpaceList();
                ResetToInitialView();
            }
            
            if(_userState.ConnectionState.Value == SynergyUserState.NetworkState.NotLoggedIn
                    || _userState.ConnectionState.Value == SynergyUserState.NetworkState.Offline
                    || _userState.ConnectionState.Value == SynergyUserState.NetworkState.FailedLogIn)
            {
                TogglePinPrompt(active:false);
            }
        }

        /// <summary>
        /// Offline mode goes straight to the offline page and skips everything else. Otherwise an
        /// LMS workspace gets the pin prompt with a close panel. If the workspace is not LMS and no
        /// kiosk flow is running, a non-empty auto-join space starts one. After either branch,
        /// start-in-training workspaces and non-authors are sent to the training page.
        /// SelectedWorkSpace.Value is read without a null check, so it must be set by the time the
        /// user is synced.
        /// </summary>
        private void CheckUserSuggestedActions()
        {
            if (_userState.OfflineMode.Value)
            {
                NavigateOfflineMenu();
                return;
            }
            
            if (_userState?.AppSettings?.Value is not null && (bool)_userState.AppSettings.Value.lmsEnabled && _userState?.SelectedWorkSpace?.Value?.Lms is not null)
            {
                TogglePinPrompt(active:true, showClosePanel:true);
            }
            else if(!_isKioskMode)
            {
                var spaceId = _userState.SelectedWorkSpace.Value.AutoJoinSpace;
                if (!string.IsNullOrEmpty(spaceId))
                {
                    LaunchKioskModeMenu(spaceId);
                }
            }

            if (_userState.SelectedWorkSpace.Value.StartInTraining || !PermissionManager.AuthorOrHigher())
            {
                NavigateTrainingMenu();
            }
        }

        /// <summary>
        /// Locks movement under one fixed key while the connection state is at or below
        /// LoggedInAndSynched in enum order, and unlocks it otherwise. Lock and unlock must use the
        /// same key.
        /// </summary>
        private void HandleNavigationLock()
        {
	        if (!_platformState.Is2dPlatform)
            {
                return;
            }
            
	        const string key = "sessionbrowser";
	        
            if (_userState.ConnectionState.Value <= SynergyUserState.NetworkState.LoggedInAndSynched)
            {
                _inputState.MovementLock.LockForKey(key);
            }
            else
            {
                _inputState.MovementLock.UnlockForKey(key);
            }
        }
        
        /// <summary>
        /// Returns when the layout already matches the request. This keeps PinPromptClosed from
        /// being subscribed twice. The occluder is only hidden if the kiosk layout is not also
        /// using it.
        /// </summary>
        private void TogglePinPrompt(bool active, bool showClosePanel = false)
        {
            if (_pinPromptLayout.activeSelf == active)
            {
                return;
            }
            
            _pinPromptLayout.SetActive(active);

            if (active)
            {
	            if (_screenSpaceOccluder != null)
	            {
		            _screenSpaceOccluder.SetActive(true);
	            }
	            
	            // Only this exact workspace LMS value turns the leave-meeting button on; any other
	            // value, including null, turns it off.
	            var showLeaveMeetingButton = _userState.SelectedWorkSpace.Value.Lms switch
                {
		            "ENABLED_ALLOW_PIN_CANCEL" => true,
		            _ => false
                };
	            _pinPrompt.ShownPinPrompt(showLeaveMeetingButton, showClosePanel);
	            _pinPrompt.PinPromptClosed += ClosePinPrompt;
            }
            else
            {
	            if (_screenSpaceOccluder != null && !_kioskModeLayout.activeSelf)
	            {
		            _screenSpaceOccluder.SetActive(false);
	            }
	            _pinPrompt.PinPromptClosed -= ClosePinPrompt;
            }
        }

        private void ClosePinPrompt()
        {
            TogglePinPrompt(false);
        }

        /// <summary>
        /// Passes StopKioskMode as one callback and a lambda that only clears _isKioskMode as the
        /// other. Either way, CheckUserSuggestedActions can start a kiosk flow again afterwards.
        /// </summary>
        private void LaunchKioskModeMenu(string spaceId)
        {
            _isKioskMode = true;
            _kioskModeLayout.SetActive(true);
            _kioskModeScript.RunKioskMode(spaceId, StopKioskMode, () => _isKioskMode = false);
            
            if (_screenSpaceOccluder != null)
            {
	            _screenSpaceOccluder.SetActive(true);
            }
            
			new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
			{
				{ "Action", "EnablingSuggestedSpaceFlow" }
			});
        }

        private void StopKioskMode()
        {
            _isKioskMode = false;
            _kioskModeLayout.SetActive(false);
            if (_screenSpaceOccluder != null && !_pinPromptLayout.activeSelf)
            {
	            _screenSpaceOccluder.SetActive(false);
            }
            
			new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
			{
				{ "Action", "DisablingSuggestedSpaceFlow" }
			});
        }

        /// <summary>
        /// The suggested session name is the user's display name followed by "'s session"; the
        /// display name is also passed on as the host name.
        /// </summary>
        private void NewSpaceLaunchMenu(NewSpaceDataEntry newSpaceData, Sprite thumbnail)
        {
            _startNewSessionLayout.gameObject.SetActive(true);
            _startNewSessionLayout.SetupNewSpace(newSpaceData, _userBackendState.UserDisplayName + "'s session",_userBackendState.UserDisplayName, thumbnail);
        }

        /// <summary>
        /// In offline mode the space starts directly, without the setup panel, so no session name
        /// is built.
        /// </summary>
        private void ExistingSpaceLaunchMenu(ExistingSpaceDataEntry existingSpaceData, Sprite thumbnail)
        {
	        if (_userState.OfflineMode.Value)
	        {
		        _startNewSessionLayout.RunExistingSpaceDirectly(existingSpaceData);
		        return;
	        }
	        var spaceName = _userBackendState.UserDisplayName + "'s session";
			
			_startNewSessionLayout.gameObject.SetActive(true);
			_startNewSessionLayout.SetupExistingSpace(existingSpaceData, spaceName,_userBackendState.UserDisplayName, thumbnail);
        }

        /// <summary>
        /// Acts only when the name is empty, the user is not already editing the profile, and login
        /// has reached GotResource or beyond. An active autolaunch or auto-test run gets a
        /// placeholder name, so no profile screen blocks it; otherwise the profile setup flow is
        /// started.
        /// </summary>
        private void CheckIfDisplayNameIsEmpty()
        {
            if (string.IsNullOrEmpty(_userBackendState.UserDisplayName.Value) &&
				_userState.UserFlowState.Value != SynergyUserState.FlowState.EditProfile && 
                _userState.UserLoginState.Value >= SynergyUserState.LoginState.GotResource)
            {
                if (_userState.AutolaunchState.Value != SynergyUserState.EAutolaunchState.Idle)
                {
                    _userBackendState.UserDisplayName.Set("LMS User");
                }
                else if (_userState.AutoTestMode)
                {
                    _userBackendState.UserDisplayName.Set("Auto Test User");
                }
                else
                {
                    _userState.UserFlowState.Set(SynergyUserState.FlowState.SetupProfile);
                }
            }
        }

        /// <summary>
        /// Prefers the organization display name and falls back to the login name; offline mode
        /// replaces both with the log-in hint. The same text goes to the header and to the user
        /// menu.
        /// </summary>
        private void RefreshUserNameText()
        {
	        var text = _userState?.UserOrganizationInfo?.Value?.DisplayName ?? _userState?.UserLoginName;
	        
	        var resultingString = _userState.OfflineMode.Value ? OfflineNameReplace : text;
	        
	        _userNameText.text = resultingString;
            _userNameTextUserMenu.text = resultingString;
        }
        
        /// <summary>
        /// Offline mode shows a fixed notice instead of the workspace name; otherwise
        /// SelectedWorkSpace.Value must be set.
        /// </summary>
        private void RefreshBackendText()
        {
	        var text = _userState.OfflineMode.Value ? OfflineBackendReplace : _userState.SelectedWorkSpace.Value.WorkspaceDisplayName;
	        _userBackendText.text = text;
            _userBackendTextUserMenu.text = text;
        }

        private void OnSearchBtnClick()
        {
            _searchOpenButton.gameObject.SetActive(false);
            _searchField.transform.parent.gameObject.SetActive(true);
            _searchField.ActivateInputField();
            
            new CustomAnalyticsEvent(nameof(SessionBrowser), new Dictionary<string, object>()
            {
                { "Action", "ActivateSearch" }
            });
        }

        private void OnSearchCloseClick()
        {
            CloseSearch();
        }

        /// <summary>
        /// Emptying the field fires onValueChanged, which also clears the frame's search string
        /// once the listener is registered.
        /// </summary>
        private void CloseSearch()
        {
            _searchField.text = "";
            _searchOpenButton.gameObject.SetActive(true);
            _searchField.transform.parent.gameObject.SetActive(false);
        }
        
        private void ToggleUserMenu()
        {
            var activeState = _userMenu.activeSelf;
            _userMenu.SetActive(!activeState);
            
            new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
            {
                { "Action", "ToggleUserMenu" },
                { "Value", _userMenu.activeSelf }
            });
        }
        
        /// <summary>
        /// Closes the menu and clears the storage cache before the logout call. The resulting
        /// login-state change brings the view back to the main menu through UserLoginStateChanged.
        /// </summary>
        private void DoLogout()
        {
	        _userMenuScript.CloseMenu(true);
            ContentSystemManager.Instance.StorageManager.ClearCache();
            _userState.CallbackHandler?.UserLogout();
            
            new CustomAnalyticsEvent(nameof(SessionBrowser),  new Dictionary<string, object>()
            {
                { "Action", "Logout" }
            });
        }
        
        /// <summary>
        /// Does nothing without a live version in the response. Otherwise it compares the local
        /// client version with it, and a negative result (the local version is older) shows a fade
        /// popup with ActiveTime set to 5.
        /// </summary>
        private void CheckAndShowUpgradeVersionMessage()
        {
			if(string.IsNullOrEmpty(_userState?.VersionResponse?.Value?.platformLiveVersion))
				return;
			
            var localVersion = MonoSingleton<ApplicationInformationUtility>.Instance.ClientInformation.Version;
            var liveVersion = _userState.VersionResponse?.Value?.platformLiveVersion ?? MonoSingleton<ApplicationInformationUtility>.Instance.VersionString;
            if (ApplicationInformationUtility.VersionCompare(localVersion, liveVersion) < 0)
                PopupManager.Instance.CallFadePopup(new RequestPopupSettings
                {
                    Message = "There is a newer version of SynergyXR available.\n\nPlease update to get latest improvements and bug fixes.",
                    ActiveTime = 5
                });
        }
    }
}
