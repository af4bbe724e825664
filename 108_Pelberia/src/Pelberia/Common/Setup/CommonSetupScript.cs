/*
 * Bootstraps the shared scene services once the platform layer reports ready. Awake publishes the
 * instance through StaticReference and defers to PlatformSpecificSetup.RunWhenPlatformReady. That
 * callback first locates each manager in the loaded scenes, then initializes them in a fixed
 * order, and the found managers stay exposed as properties. Lookup and initialization are virtual,
 * so platform subclasses can add or replace components. The content system and user manager are
 * wired first, and later components receive the storage manager or match maker from them. The
 * procedure editor and avatar configurator are chosen per platform by matching object and ancestor
 * names.
 */
using UnityEngine;
using BelvoTo.Multiplayer;
using BelvoTo.Multiplayer.PhotonImplementation;
using BelvoTo.UiKeyboard;
using System;
using BelvoTo.Utilities;
using UnityEngine.Events;
using Pelberia.Common.Multiplayer;
using System.Linq;
using Pelberia.Common.Multiplayer.Avatars;
using Synergy.SynergyAppState;
using RTG;
using Common.Avatar;
using Pelberia.Common.Network;
using Pelberia.Common.RemoteSupport;
using Pelberia.Common.UI;
using Pelberia.Common.UserManagement;
using Pelberia.Common.WorldSpaceUI;
using Synergy.StateManager;
using BelvoTo.Common;
using BelvoTo.ContentSystem;
using BelvoTo.DrawingSynchronization;
using BelvoTo.Synergy.Shared.PinManager;
using BelvoTo.Synergy.Shared.TipsAndTricks;
using BelvoTo.Synergy.Shared.DeepLink;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities.Audio;
using Pelberia.Common.Procedures;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace Pelberia.Common.Setup
{
    /// <summary>
    /// Overrides of Awake must call base.Awake, or StaticReference is never set and setup never
    /// runs.
    /// </summary>
    public abstract class CommonSetupScript : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; with several instances, the last one to awake wins.
        /// </summary>
        public static CommonSetupScript StaticReference { get; private set; }

        /// <summary>
        /// The base lookup assigns the first active PhotonMatchMaker, or null; subclasses may set
        /// another IMatchMaker.
        /// </summary>
        public IMatchMaker MatchMaker { get; protected set; }

        /// <summary>
        /// Assigned twice: from the DoSetup argument, then again in FindSceneReferences.
        /// </summary>
        public PlatformSpecificSetup PlatformSpecifics { get; private set; }
        public MultiplayerManager MultiplayerManager { get; private set; }
        public MultiplayerStateManager MultiplayerStateManager { get; private set; }
        public InternetBrowserManager InternetBrowserManager { get; private set; }

        public KeyboardManager KeyboardManager { get; private set; }
        public FunctionManager FunctionManager { get; private set; }
        public ContentBoardSync ContentBoardSync { get; private set; }
        public AttentionPingManager AttentionPingManager { get; private set; }
        public ContentSpaceManager ContentSpaceManager { get; private set; }
        public ContentSystemLoaderBase ContentSystemLoaderBase { get; private set; }
        public NavigationInputBase NavigationInputBase { get; private set; }
        public VideoChatUIManager VideoChatUIManager { get; private set; }
        public CommonWristMenuSetup WristMenu { get; private set; }
        public ContentNetworkSpawner ContentNetworkSpawner { get; private set; }
        public DrawingSystem DrawingSystem { get; private set; }
        public DrawingSpawner DrawingSpawner { get; private set; }
        public SynergyAvatarManager AvatarManager { get; private set; }
        public SynergyMultiplayerManager SynergyMultiplayer { get; private set; }
        public ContentSystemManager ContentSystemManager { get; private set; }
        public UserManager UserManager { get; private set; }
        public InWorldSettingsUI InWorldSettingsUI { get; private set; }
        public TipsManager TipsManager { get; private set; }
        public PrefetchManager PrefetchManager { get; private set; }
        public ProcedureManager ProcedureManager { get; private set; }
        public ProcedureEditor ProcedureEditor { get; private set; }
        public ModelLayerUiPlatformSetup VMPlatformSetup { get; private set; }
        public PinManager PinManager { get; private set; }
        public LmsManager LmsManager { get; private set; }
        public SpacePreviewInfoFetcher SpacePreviewInfoFetcher { get; private set; }
        public AvatarConfigurator AvatarConfigurator { get; private set; }
        public MeetingsManager MeetingsManager { get; private set; }
        public AudioManagerBase AudioManager { get; private set; }
        public RTGApp RTGApp { get; private set; }

        protected virtual void Awake()
        {
            StaticReference = this;
            Debug.Log("CommonSetupScript awake");

            // All service properties stay null until this callback has run.
            PlatformSpecificSetup.RunWhenPlatformReady(DoSetup);
        }

        private void DoSetup(PlatformSpecificSetup platformSetup)
        {
            PlatformSpecifics = platformSetup;
            // Lookup must finish first, because InitSceneComponents dereferences
            // ContentSystemManager, UserManager and PlatformSpecifics without null checks.
            FindSceneReferences();
            InitSceneComponents();
        }

        protected virtual void FindSceneReferences()
        {
            // FindObjectOfType without arguments skips inactive objects and returns null when
            // nothing matches; InitSceneComponents guards most of these results.
            MatchMaker = FindObjectOfType<PhotonMatchMaker>();
            MultiplayerManager = FindObjectOfType<MultiplayerManager>();
            MultiplayerStateManager = FindObjectOfType<MultiplayerStateManager>();
            // Taken from the singleton accessor instead of a scene search.
            SynergyMultiplayer = SynergyMultiplayerManager.Instance;
            ContentSpaceManager = FindObjectOfType<ContentSpaceManager>();
            ContentSystemManager = FindObjectOfType<ContentSystemManager>();
            ContentSystemLoaderBase = FindObjectOfType<ContentSystemLoaderBase>();
            ContentNetworkSpawner = FindObjectOfType<ContentNetworkSpawner>();
            DrawingSystem = FindObjectOfType<DrawingSystem>();
            DrawingSpawner = FindObjectOfType<DrawingSpawner>();
            FunctionManager = FindObjectOfType<FunctionManager>();
            ContentBoardSync = FindObjectOfType<ContentBoardSync>();
            AttentionPingManager = FindObjectOfType<AttentionPingManager>();
            NavigationInputBase = FindObjectOfType<NavigationInputBase>();
            VideoChatUIManager = FindObjectOfType<VideoChatUIManager>();
            // Replaces the instance passed to DoSetup with the first active PlatformSpecificSetup
            // found; the next lines dereference it, so one must exist.
            PlatformSpecifics = FindObjectOfType<PlatformSpecificSetup>();
            WristMenu = PlatformSpecifics.GetComponentInChildren<CommonWristMenuSetup>();
            InternetBrowserManager = FindObjectOfType<InternetBrowserManager>();
            KeyboardManager = PlatformSpecifics.GetSetupObjectWithComponent<KeyboardManager>();
            AvatarManager = FindObjectOfType<SynergyAvatarManager>();
            InWorldSettingsUI = FindObjectOfType<InWorldSettingsUI>();
            TipsManager = FindObjectOfType<TipsManager>();
            UserManager = FindObjectOfType<UserManager>();
            PrefetchManager = FindObjectOfType<PrefetchManager>();
            ProcedureManager = FindObjectOfType<ProcedureManager>();
            // Several copies may exist in the scene; this picks the one under the current
            // platform's hierarchy.
            ProcedureEditor = FindPlatformSpecificObjectOfType<ProcedureEditor>();
            VMPlatformSetup = FindObjectOfType<ModelLayerUiPlatformSetup>();
            PinManager = FindObjectOfType<PinManager>();
            LmsManager = FindObjectOfType<LmsManager>();
            SpacePreviewInfoFetcher = FindObjectOfType<SpacePreviewInfoFetcher>();
            AvatarConfigurator = FindPlatformSpecificObjectOfType<AvatarConfigurator>();
            MeetingsManager = FindObjectOfType<MeetingsManager>();
            AudioManager = FindObjectOfType<AudioManagerBase>();
            // Passing true includes inactive objects, so an RTGApp whose object starts disabled is
            // still found.
            RTGApp = FindObjectOfType<RTGApp>(true);
        }

        /// <summary>
        /// Searches inactive objects too and returns the first whose own or ancestor name contains
        /// the platform label. Returns null with a logged error when no T exists, and null without
        /// a log when none sits under a matching name.
        /// </summary>
        protected static T FindPlatformSpecificObjectOfType<T>() where T : MonoBehaviour
        {
            var state = PlatformSpecificSetup.State;

            var objects = FindObjectsOfType<T>(true);

            if (objects.Length == 0)
            {
                Debug.LogError("No objects of type " + typeof(T).Name + " found.");
                return null;
            }

            // iPhone is checked before 2D; for example, an object under a parent named "Editor_2D"
            // is picked on a 2D platform that is not an iPhone.
            string platformName = state.IsIphone ? "iPhone" : state.Is2dPlatform ? "2D" : "VR";

            return objects.FirstOrDefault(monoBehaviour => CheckParentNames(monoBehaviour.transform, platformName));
        }

        private static bool CheckParentNames(Transform child, string nameToCheck)
        {
            // Starts at the object itself and walks to the root; string.Contains is
            // case-sensitive, so "vr" would not match "VR".
            while (child != null)
            {
                if (child.name.Contains(nameToCheck))
                {
                    return true;
                }

                child = child.parent;
            }

            return false;
        }

        protected virtual void InitSceneComponents()
        {
            Debug.Log("CommonSetupScript InitSceneComponents");

            // The token lambda reads UserManager only when invoked. This call precedes
            // UserManager.Init, which reads ContentSystemManager.StorageManager.
            ContentSystemManager.InitReferences(cancellationToken => UserManager.Authentication.GetAccessTokenAsync(cancellationToken));
            UserManager.Init(ContentSystemManager.StorageManager.GetBackend(), MatchMaker);

            // Many later Init calls receive ContentSystemManager.StorageManager.
            ContentSystemManager.InitializeContentSystem();

            // From here each component is initialized only when found, in an order where receivers
            // come after what they get, such as AvatarConfigurator after AvatarManager.
            if (AvatarManager != null)
            {
                AvatarManager.Initialize(MatchMaker, ContentSystemManager.StorageManager, SynergyMultiplayer);
            }

            if (AttentionPingManager != null)
            {
                AttentionPingManager.Init(this);
            }

            if (FunctionManager != null)
            {
                FunctionManager.Init(this);
            }

            if (MultiplayerStateManager != null)
            {
                MultiplayerStateManager.Init(ContentSystemManager);
            }

            if (NavigationInputBase != null)
            {
                NavigationInputBase.Init(this);
            }

            if (VideoChatUIManager != null)
            {
                VideoChatUIManager.Init(this);
            }

            if (DrawingSystem != null)
            {
                DrawingSystem.Init();
            }

            if (DrawingSpawner != null)
            {
                // Receives ContentNetworkSpawner even when that lookup returned null.
                DrawingSpawner.Init(ContentNetworkSpawner);
            }

            if (SynergyMultiplayer != null)
            {
                // Receives MultiplayerStateManager after its Init with the content system above.
                SynergyMultiplayer.Init(MatchMaker, MultiplayerStateManager, MultiplayerManager);
            }

            // Only InSessionMenu is null-checked here; PlatformSpecifics itself is assumed
            // present.
            if (PlatformSpecifics.InSessionMenu != null)
            {
                PlatformSpecifics.InSessionMenu.Initialize(this);
            }

            if (ContentSpaceManager != null)
            {
                ContentSpaceManager.Init();
            }

            if (InWorldSettingsUI != null)
            {
                InWorldSettingsUI.Init(MatchMaker, ContentSpaceManager, MultiplayerStateManager);
            }

            if (TipsManager != null)
            {
                TipsManager.Init(ContentSystemManager.StorageManager);
            }

            if (PrefetchManager != null)
            {
                PrefetchManager.Init(ContentSpaceManager);
            }

            if (ProcedureManager != null)
            {
                ProcedureManager.Init();
            }

            if (VMPlatformSetup != null)
            {
                VMPlatformSetup.Init(PlatformSpecifics);
            }

            if (PinManager != null)
            {
                PinManager.Init(ContentSystemManager.StorageManager);
            }

            if (LmsManager != null)
            {
                LmsManager.Init(ContentSpaceManager, ContentSystemManager.StorageManager, MatchMaker);
            }

            if (SpacePreviewInfoFetcher != null)
            {
                SpacePreviewInfoFetcher.Init(ContentSystemManager.StorageManager);
            }

            if (AvatarConfigurator != null)
            {
                AvatarConfigurator.Init(AvatarManager, ContentSystemManager.StorageManager);
            }

            if (MeetingsManager != null)
            {
                MeetingsManager.Init(ContentSystemManager.StorageManager);
            }

            if (RTGApp != null)
            {
                // Passing true also finds the camera component on inactive children; Camera.main
                // is the first enabled camera tagged MainCamera at this moment, or null.
                var rtfIgnoreAt = RTGApp.transform.GetComponentInChildren<RTFocusCamera>(true);
                rtfIgnoreAt.TargetCamera = UnityEngine.Camera.main;

                // close right away. This makes the RTGApp work when disabled -> enabled after 
                RTGApp.gameObject.SetActive(false);
            }
        }
    }
}
