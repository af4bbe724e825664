/*
 * Describes, as data built in code, the build's scene list and every object the start scene needs.
 * Each SceneObject pairs one object path with one script name (or none), an active flag and field
 * values. A field value is a plain value, a SceneRef path to another entry, a SceneCall listener
 * or a SceneAsset holding its own fields. StartScene.Objects joins its hand-written list with
 * SessionMenu.Objects and with the entries that JsonEditorWindows and ProcedureBuilder.Objects
 * generate by joining path strings in loops. A reference names its target only by a path string,
 * so moving or renaming an object means changing every string that spells that path.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.UnityHost
{
    /// <summary>
    /// What the app's build settings and start scene hold (neither is in the tree): the scenes in
    /// build order, and the start scene's objects, each with its script and the serialized fields
    /// the scene sets. Paths name the objects from the root down (names without spaces). A script
    /// is named by its class; the host takes the class of that name from the build (for an abstract
    /// one, the class the build has for it).
    /// </summary>
    public static class StartScene
    {
        /// <summary>
        /// Public const, so its value is compiled into any code that uses it, and a change reaches
        /// that code only when it is rebuilt. BuildScenes lists this same const at index 3, after
        /// the start, technical-layer and content scenes. Because the list reuses the const, the
        /// build list and any code comparing against the Reception scene use one spelling.
        /// </summary>
        public const string ReceptionScene = "Assets/Scenes/AddressableRooms/Reception/Reception.unity";
        /// <summary>
        /// Index 4, the last entry of BuildScenes, again reused there rather than retyped.
        /// BasicLightProbes below is the probe count that belongs to this scene.
        /// </summary>
        public const string BasicLightScene = "Assets/Scenes/TechnicalSceneLighting/TechnicalLight_Basic.unity";

        /// <summary>Build index 0 is the start scene; 2 is the content scene CommonSceneManager makes active.</summary>
        public static readonly string[] BuildScenes =
        {
            "Assets/Scenes/Start.unity",
            "Assets/Scenes/TechnicalLayer.unity",
            "Assets/Scenes/Content.unity",
            ReceptionScene,
            BasicLightScene,
        };

        /// <summary>Light probes the basic lighting scene bakes (CommonSceneManager counts on 16).</summary>
        public const int BasicLightProbes = 16;

        /// <summary>The picture a space's preview shows when the space has no thumbnail (an asset outside the scene).</summary>
        private static readonly UnityEngine.Sprite FallbackThumbnail =
            UnityEngine.Sprite.Create(new UnityEngine.Texture2D(2, 2), new UnityEngine.Rect(0, 0, 2, 2), UnityEngine.Vector2.one * 0.5f);

        /// <summary>The objects kept when the start scene is unloaded (PlatformSpecificSetup.ObjectsToKeepAfterLoad).</summary>
        private static readonly SceneRef[] Kept = { new("Setup"), new("Keyboard"), new("Managers"), new("UI2D"), new("Rig") };

        /// <summary>An avatar configurator page's items: the workspace's avatar visuals tagged with the part, which the user's pick sets.</summary>
        private static SceneAsset AvatarItems(string part, bool allowEmpty = true) => new(("Type", "Buttons"), ("SettingType", part), ("Headline", part),
            ("Tag", "|sxr|avatarvisual:" + part.ToLowerInvariant()), ("AllowEmptySelection", allowEmpty), ("SortingBehavior", "Title"));

        /// <summary>
        /// Built once, when StartScene's static fields are first initialized. Static readonly
        /// initializers run in the order they are written, so FallbackThumbnail and Kept, declared
        /// above, already hold their values when this list reads them; declared below, they would
        /// still be null here. JsonWindows, though written further down, is a const and already has
        /// its value. The written list comes first, then SessionMenu.Objects, the JSON editor
        /// windows and the procedure builder menu, and ToList runs the chain once. A path can
        /// repeat, once per script; UI2D/SessionBrowser appears twice with the same script and
        /// different fields.
        /// </summary>
        public static readonly IReadOnlyList<SceneObject> Objects = new List<SceneObject>
        {
            // Unity activates the whole scene before the first Awake; the host activates it root by root,
            // in this order, so the objects the setup script looks up are active when it runs.

            // The user's rig: the feet the keys walk and teleports move, the head camera on them (first, so the
            // managers that look it up when they wake find it).
            new("Rig", "CoreMovementController", ("_headTransform", new SceneRef("Rig/Head"))),
            new("Rig/Head", "Camera", ("tag", "MainCamera")),
            new("Rig/Head", "Transform", ("localPosition", new UnityEngine.Vector3(0f, 1.7f, 0f))),

            // Where the backend is: publishes the endpoints the version check fills.
            new("Managers/BackendEnvironmentSetup", "BackendEnvironmentSetup"),

            // The managers CommonSetupScript.FindSceneReferences looks up.
            new("Keyboard", "KeyboardManager"),
            new("Managers/PhotonMatchMaker", "PhotonMatchMaker"),
            new("Managers/MultiplayerManager", "MultiplayerManager"),
            new("Managers/MultiplayerStateManager", "MultiplayerStateManager"),
            new("Managers/SynergyMultiplayerManager", "SynergyMultiplayerManager"),
            new("Managers/ContentSpaceManager", "ContentSpaceManager"),
            new("Managers/ContentSystemManager", "ContentSystemManager"),
            new("Managers/ContentSystemLoader", "ContentSystemLoaderBase"),
            new("Managers/ContentNetworkSpawner", "ContentNetworkSpawner"),
            new("Managers/DrawingSystem", "DrawingSystem"),
            new("Managers/DrawingSpawner", "DrawingSpawner"),
            new("Managers/FunctionManager", "FunctionManager", ("_screenshotUploadPrefab", new SceneRef("UI2D/Prefabs/ScreenshotUploader"))),
            new("Managers/ContentBoardSync", "ContentBoardSync"),
            new("Managers/AttentionPingManager", "AttentionPingManager"),
            new("Managers/NavigationInput", "NavigationInputBase"),
            new("Managers/VideoChatUIManager", "VideoChatUIManager",
                ("_userListPanel", new SceneRef("UI2D/VideoChat/UserList")), ("_videoChatScreenController", new SceneRef("UI2D/VideoChat/Screen")),
                ("_videoChatCaptureFrameUploader", new SceneRef("UI2D/VideoChat/CaptureUploader"))),
            new("Managers/InternetBrowserManager", "InternetBrowserManager"),
            new("Managers/AvatarManager", "SynergyAvatarManager"),
            new("Managers/InWorldSettingsUI", "InWorldSettingsUI"),
            new("Managers/TipsManager", "TipsManager"),
            new("Managers/BackendUserSettingsManager", "BackendUserSettingsManager"),
            new("Managers/UserManager", "UserManager",
                ("_identityProviderAuthenticationData", new SceneAsset(("Scope", "openid offline_access"))),
                ("_entraIdAuthenticationData", new SceneAsset(("Scope", "{clientId}/.default offline_access")))),
            new("Managers/PrefetchManager", "PrefetchManager"),
            new("Managers/ProcedureManager", "ProcedureManager"),
            new("Managers/ModelLayerUiPlatformSetup", "ModelLayerUiPlatformSetup"),
            new("Managers/ModelLayerUiPlatformSetup", "ContentViewerSpawner"),
            new("Managers/PinManager", "PinManager"),
            new("Managers/LmsManager", "LmsManager"),
            new("Managers/SpacePreviewInfoFetcher", "SpacePreviewInfoFetcher", ("_fallbackThumbnail", FallbackThumbnail)),
            new("Managers/MeetingsManager", "MeetingsManager"),
            // Where deep links and the command line's launch and auto-test arguments come in.
            new("Managers/SpecialStateEntryPoint", "AutoTestUIManager"),
            new("Managers/SpecialStateEntryPoint", "CMDLineParamManager", ("_autoTestManager", new SceneRef("Managers/SpecialStateEntryPoint"))),
            new("Managers/SpecialStateEntryPoint", "SpecialStateEntryPoint"),
            new("Managers/AudioManager", "AudioManagerBase"),
            new("Managers/RTGApp", "RTGApp"),
            new("Managers/RTGApp/FocusCamera", "RTFocusCamera"),
            new("Managers/RTGApp/Gizmos", "RTGizmosEngine"),

            // The XR managers that find the user's rig (below).
            new("Managers/XRDeviceManager", "BaseXRDeviceManager", ("_cameraRigHead", new SceneRef("Rig/Head"))),
            new("Managers/TeleportManager", "TeleportManager", ("_movementController", new SceneRef("Rig"))),
            new("Managers/ToolManager", "ToolManager", ("_eraserResource", "EraserTool")),
            new("Managers/PhotoBooth", "ModelPhotoBoothController"),

            // The desktop UI; the platform-specific lookups find their scripts under a "2D" name.
            new("UI2D", "Canvas"),
            new("UI2D/EventSystem", "EventSystem"),
            new("UI2D/ProcedureEditor", "ProcedureEditor", ("_contentPhotoBooth", new SceneRef("Managers/PhotoBooth")), ("_dock", new SceneRef("UI2D/ProcedureEditor/Dock")),
                ("_leftSideArea", new SceneRef("UI2D/ProcedureEditor/LeftArea")), ("_mainWindowPrefab", new SceneRef(JsonWindows + "/Main")), ("_topHierachyPrefab", new SceneRef(JsonWindows + "/TopHierarchy")),
                ("_hierarchyWindowPrefab", new SceneRef(JsonWindows + "/Hierarchy")), ("_contentHierarchyWindowPrefab", new SceneRef(JsonWindows + "/ContentHierarchy")),
                ("_physicalSpacePrefab", new SceneRef("UI2D/Prefabs/PhysicalSpace"))),
            // A physical space's marker, which the editor places at the space's origin: its QR code (front and back).
            new("UI2D/Prefabs/PhysicalSpace", "PhysicalSpaceHolder", ("_qrCode", new SceneRef("UI2D/Prefabs/PhysicalSpace/QrCode")),
                ("_qrCodeSpriteRenderer", new SceneRef("UI2D/Prefabs/PhysicalSpace/QrCode")), ("_qrCodeBackFaceRenderer", new SceneRef("UI2D/Prefabs/PhysicalSpace/QrCode/Back"))),
            new("UI2D/Prefabs/PhysicalSpace/QrCode", "SpriteRenderer"),
            new("UI2D/Prefabs/PhysicalSpace/QrCode/Back", "SpriteRenderer"),
            new("UI2D/ProcedureEditor", "JsonEditorManager", ("_windowParent", new SceneRef("UI2D/ProcedureEditor/Windows")), ("_procedureEditorHotkeys", new SceneRef("UI2D/ProcedureEditor"))),
            new("UI2D/ProcedureEditor", "ProcedureEditorHotkeys"),
            new("UI2D/ProcedureEditor", "ProcedureModelImport"),
            new("UI2D/ProcedureEditor", "ProcedureEditViewSync"),
            new("UI2D/ProcedureEditor/LeftArea", "RectTransform"),
            new("UI2D/ProcedureEditor/Windows", "RectTransform", ("sizeDelta", new UnityEngine.Vector2(1920, 1080))),
            // The editor's dock (closed until a procedure is edited) and the window bar whose height places the windows.
            new("UI2D/ProcedureEditor/Dock", "ProcedureEditDock", ("_windowBar", new SceneRef("UI2D/ProcedureEditor/Dock/WindowBar")),
                ("_procedureNameText", new SceneRef("UI2D/ProcedureEditor/Dock/Title/Name/Text")), ("_generalText", new SceneRef("UI2D/ProcedureEditor/Dock/General")),
                ("_inSessionGroup", new SceneRef("UI2D/ProcedureEditor/Dock/InSession")), ("_leftGroup", new SceneRef("UI2D/ProcedureEditor/Dock/InSession/Left")),
                ("_menuGroup", new SceneRef("UI2D/ProcedureEditor/Dock/InSession/Menu")), ("_playButton", new SceneRef("UI2D/ProcedureEditor/Dock/InSession/Play")),
                ("_stopButton", new SceneRef("UI2D/ProcedureEditor/Dock/InSession/Stop")), ("_undoButton", new SceneRef("UI2D/ProcedureEditor/Dock/InSession/Left/Undo")),
                ("_redoButton", new SceneRef("UI2D/ProcedureEditor/Dock/InSession/Left/Redo")), ("_environmentSoundToggle", new SceneRef("UI2D/ProcedureEditor/Dock/InSession/Sound")),
                ("_environmentSoundOnGraphic", new SceneRef("UI2D/ProcedureEditor/Dock/InSession/Sound/Muted"))) { Active = false },
            new("UI2D/ProcedureEditor/Dock/General", "TextMeshProUGUI"),
            new("UI2D/ProcedureEditor/Dock/InSession/Menu", null),
            new("UI2D/ProcedureEditor/Dock/InSession/Sound", "Toggle"),
            new("UI2D/ProcedureEditor/Dock/InSession/Sound/Muted", null),
            new("UI2D/ProcedureEditor/Dock/InSession/Play", "Button"),
            new("UI2D/ProcedureEditor/Dock/InSession/Play/Label", "TextMeshProUGUI", ("text", "Play")),
            new("UI2D/ProcedureEditor/Dock/InSession/Stop", "Button"),
            new("UI2D/ProcedureEditor/Dock/InSession/Stop/Label", "TextMeshProUGUI", ("text", "Stop")),
            new("UI2D/ProcedureEditor/Dock/InSession/Left/Undo", "Button"),
            new("UI2D/ProcedureEditor/Dock/InSession/Left/Undo/Label", "TextMeshProUGUI", ("text", "Undo")),
            new("UI2D/ProcedureEditor/Dock/InSession/Left/Redo", "Button"),
            new("UI2D/ProcedureEditor/Dock/InSession/Left/Redo/Label", "TextMeshProUGUI", ("text", "Redo")),
            new("UI2D/ProcedureEditor/Dock/Title", "RectTransform"),
            new("UI2D/ProcedureEditor/Dock/Title/Name/Text", "TextMeshProUGUI"),
            new("UI2D/ProcedureEditor/Dock/WindowBar", "RectTransform"),
            new("UI2D/ProcedureEditor/Dock/WindowBar", "ProcedureSharedWindowBar",
                ("_mainSet", new SceneRef("UI2D/ProcedureEditor/Dock/WindowBar/Main")), ("_editContentSet", new SceneRef("UI2D/ProcedureEditor/Dock/WindowBar/EditContent"))),
            new("UI2D/ProcedureEditor/Dock/WindowBar/Main", null),
            new("UI2D/ProcedureEditor/Dock/WindowBar/EditContent", null) { Active = false },
            // The avatar configurator (closed until the flow opens it): its part menus, side buttons, name field and preview.
            new("UI2D/AvatarConfigurator", "AvatarConfigurator",
                ("_background", new SceneRef("UI2D/AvatarConfigurator/Background")), ("_rootMenuCanvasGroup", new SceneRef("UI2D/AvatarConfigurator/Menu")),
                ("_faceMenu", new SceneRef("UI2D/AvatarConfigurator/Background/Face")), ("_hairMenu", new SceneRef("UI2D/AvatarConfigurator/Background/Hair")),
                ("_clothesMenu", new SceneRef("UI2D/AvatarConfigurator/Background/Clothes")), ("_accesoriesMenu", new SceneRef("UI2D/AvatarConfigurator/Background/Accessories")),
                ("_faceButton", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Face")), ("_hairButton", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Hair")),
                ("_clothesButton", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Clothes")), ("_accessoriesButton", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Accessories")),
                ("_avatarDisplayName", new SceneRef("UI2D/AvatarConfigurator/Background/DisplayName")), ("_saveButton", new SceneRef("UI2D/AvatarConfigurator/Background/Save")),
                ("_closeButton", new SceneRef("UI2D/AvatarConfigurator/Background/CloseMenu")), ("_closeCrossButton", new SceneRef("UI2D/AvatarConfigurator/Background/Close")),
                ("_avatarDragHandler", new SceneRef("UI2D/AvatarConfigurator/Background/Preview")), ("_avatarScroller", new SceneRef("UI2D/AvatarConfigurator/Background/Scroller"))),
            new("UI2D/AvatarConfigurator/Background", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Menu", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Background/Face", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Background/Face", "AvatarConfiguratorSubMenu", ("_menuType", "Face"),
                ("_canvasGroup", new SceneRef("UI2D/AvatarConfigurator/Background/Face")), ("_contentParent", new SceneRef("UI2D/AvatarConfigurator/Background/Face")),
                ("_menuCategories", new[] { AvatarItems("Face", allowEmpty: false) }), ("_subMenuButtonPrefab", new SceneRef("UI2D/Prefabs/AvatarItem")),
                ("_headlinePrefab", new SceneRef("UI2D/Prefabs/AvatarHeadline")), ("_visualsContainerPrefab", new SceneRef("UI2D/Prefabs/AvatarItems"))),
            new("UI2D/AvatarConfigurator/Background/Hair", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Background/Hair", "AvatarConfiguratorSubMenu", ("_menuType", "Hair"),
                ("_canvasGroup", new SceneRef("UI2D/AvatarConfigurator/Background/Hair")), ("_contentParent", new SceneRef("UI2D/AvatarConfigurator/Background/Hair")),
                ("_menuCategories", new[] { AvatarItems("Hair") }), ("_subMenuButtonPrefab", new SceneRef("UI2D/Prefabs/AvatarItem")),
                ("_headlinePrefab", new SceneRef("UI2D/Prefabs/AvatarHeadline")), ("_visualsContainerPrefab", new SceneRef("UI2D/Prefabs/AvatarItems"))),
            new("UI2D/AvatarConfigurator/Background/Clothes", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Background/Clothes", "AvatarConfiguratorSubMenu", ("_menuType", "Clothes"),
                ("_canvasGroup", new SceneRef("UI2D/AvatarConfigurator/Background/Clothes")), ("_contentParent", new SceneRef("UI2D/AvatarConfigurator/Background/Clothes")),
                ("_menuCategories", new[] { AvatarItems("Top") }), ("_subMenuButtonPrefab", new SceneRef("UI2D/Prefabs/AvatarItem")),
                ("_headlinePrefab", new SceneRef("UI2D/Prefabs/AvatarHeadline")), ("_visualsContainerPrefab", new SceneRef("UI2D/Prefabs/AvatarItems"))),
            new("UI2D/AvatarConfigurator/Background/Accessories", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Background/Accessories", "AvatarConfiguratorSubMenu", ("_menuType", "Accessories"),
                ("_canvasGroup", new SceneRef("UI2D/AvatarConfigurator/Background/Accessories")), ("_contentParent", new SceneRef("UI2D/AvatarConfigurator/Background/Accessories")),
                ("_menuCategories", new[] { AvatarItems("Glasses") }), ("_subMenuButtonPrefab", new SceneRef("UI2D/Prefabs/AvatarItem")),
                ("_headlinePrefab", new SceneRef("UI2D/Prefabs/AvatarHeadline")), ("_visualsContainerPrefab", new SceneRef("UI2D/Prefabs/AvatarItems"))),
            new("UI2D/AvatarConfigurator/Background/Side/Face", "Button"),
            new("UI2D/AvatarConfigurator/Background/Side/Face", "Image"),
            new("UI2D/AvatarConfigurator/Background/Side/Face", "AvatarSideMenuButton", ("_button", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Face")),
                ("_image", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Face")), ("_backgroundImage", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Face/Background"))),
            new("UI2D/AvatarConfigurator/Background/Side/Face/Background", null),
            new("UI2D/AvatarConfigurator/Background/Side/Hair", "Button"),
            new("UI2D/AvatarConfigurator/Background/Side/Hair", "Image"),
            new("UI2D/AvatarConfigurator/Background/Side/Hair", "AvatarSideMenuButton", ("_button", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Hair")),
                ("_image", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Hair")), ("_backgroundImage", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Hair/Background"))),
            new("UI2D/AvatarConfigurator/Background/Side/Hair/Background", null),
            new("UI2D/AvatarConfigurator/Background/Side/Clothes", "Button"),
            new("UI2D/AvatarConfigurator/Background/Side/Clothes", "Image"),
            new("UI2D/AvatarConfigurator/Background/Side/Clothes", "AvatarSideMenuButton", ("_button", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Clothes")),
                ("_image", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Clothes")), ("_backgroundImage", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Clothes/Background"))),
            new("UI2D/AvatarConfigurator/Background/Side/Clothes/Background", null),
            new("UI2D/AvatarConfigurator/Background/Side/Accessories", "Button"),
            new("UI2D/AvatarConfigurator/Background/Side/Accessories", "Image"),
            new("UI2D/AvatarConfigurator/Background/Side/Accessories", "AvatarSideMenuButton", ("_button", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Accessories")),
                ("_image", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Accessories")), ("_backgroundImage", new SceneRef("UI2D/AvatarConfigurator/Background/Side/Accessories/Background"))),
            new("UI2D/AvatarConfigurator/Background/Side/Accessories/Background", null),
            new("UI2D/AvatarConfigurator/Background/DisplayName", "TMP_InputField"),
            new("UI2D/AvatarConfigurator/Background/Save", "Button"),
            new("UI2D/AvatarConfigurator/Background/Save/Label", "TextMeshProUGUI", ("text", "Save")),
            new("UI2D/AvatarConfigurator/Background/CloseMenu", "Button"),
            new("UI2D/AvatarConfigurator/Background/CloseMenu/Label", "TextMeshProUGUI", ("text", "Close")),
            new("UI2D/AvatarConfigurator/Background/Close", "Button"),
            new("UI2D/AvatarConfigurator/Background/Preview", "DragSensor"),
            new("UI2D/AvatarConfigurator/Background/Scroller", "AvatarScroller", ("_linearDrive", new SceneRef[0])),

            // The video chat's list of the session's users and its call screen (closed until a call).
            new("UI2D/VideoChat/UserList", "UIScrollList"),
            new("UI2D/VideoChat/Screen", "VideoChatScreenController") { Active = false },
            new("UI2D/VideoChat/CaptureUploader", "VideoChatCaptureFrameUploader",
                ("_imageCaptureUploaderUI", new SceneRef("UI2D/VideoChat/CaptureUploader/Form")), ("_tagSearchInputField", new SceneRef("UI2D/VideoChat/CaptureUploader/Form/TagSearch"))),
            new("UI2D/VideoChat/CaptureUploader/Form", "ImageCaptureUploaderUI", ("tagSearchInputField", new SceneRef("UI2D/VideoChat/CaptureUploader/Form/TagSearch"))),
            new("UI2D/VideoChat/CaptureUploader/Form/TagSearch", "TMP_InputField"),

            // The login panel: its controller and the fields and buttons it is wired to.
            new("UI2D/LoginPanel", "LoginPanelController",
                ("_nameField", new SceneRef("UI2D/LoginPanel/Fields/Email")),
                ("_usernameSpinner", new SceneRef("UI2D/LoginPanel/Fields/Spinner")),
                ("_continueButton", new SceneRef("UI2D/LoginPanel/Fields/Continue")),
                ("_continueArrowButton", new SceneRef("UI2D/LoginPanel/Fields/Email/Arrow")),
                ("_passwordCanvasGroup", new SceneRef("UI2D/LoginPanel/Fields/Password")),
                ("_passwordField", new SceneRef("UI2D/LoginPanel/Fields/Password")),
                ("_showPasswordToggle", new SceneRef("UI2D/LoginPanel/Fields/Password/ShowPassword")),
                ("_forgotPasswordCanvasGroup", new SceneRef("UI2D/LoginPanel/Fields/ForgotPassword")),
                ("_forgotPasswordButton", new SceneRef("UI2D/LoginPanel/Fields/ForgotPassword")),
                ("_autoFitLoginInputFieldsGroupHeight", new SceneRef("UI2D/LoginPanel/Fields")),
                ("_stayLoginToggle", new SceneRef("UI2D/LoginPanel/StayLoggedIn")),
                ("_loginButton", new SceneRef("UI2D/LoginPanel/LogIn")),
                ("_bookADemoButton", new SceneRef("UI2D/LoginPanel/BookADemo"))),
            new("UI2D/LoginPanel/Title", "TextMeshProUGUI", ("text", "Log in")),
            new("UI2D/LoginPanel/Fields", "AutoFitHeightToChildren"),
            new("UI2D/LoginPanel/Fields/Email", "TMP_InputField", ("placeholder", new SceneRef("UI2D/LoginPanel/Fields/Email/Placeholder"))),
            new("UI2D/LoginPanel/Fields/Email/Placeholder", "TextMeshProUGUI", ("text", "Email")),
            new("UI2D/LoginPanel/Fields/Email/Arrow", "Button"),
            new("UI2D/LoginPanel/Fields/Email/Arrow/Label", "TextMeshProUGUI", ("text", ">")),
            new("UI2D/LoginPanel/Fields/Spinner", null) { Active = false },
            new("UI2D/LoginPanel/Fields/Continue", "Button"),
            new("UI2D/LoginPanel/Fields/Continue/Label", "TextMeshProUGUI", ("text", "Continue")),
            new("UI2D/LoginPanel/Fields/Password", "CanvasGroup"),
            new("UI2D/LoginPanel/Fields/Password", "TMP_InputField",
                ("contentType", "Password"), ("placeholder", new SceneRef("UI2D/LoginPanel/Fields/Password/Placeholder"))),
            new("UI2D/LoginPanel/Fields/Password/Placeholder", "TextMeshProUGUI", ("text", "Password")),
            new("UI2D/LoginPanel/Fields/Password/ShowPassword", "Toggle"),
            new("UI2D/LoginPanel/Fields/Password/ShowPassword/Label", "TextMeshProUGUI", ("text", "Show password")),
            new("UI2D/LoginPanel/Fields/ForgotPassword", "CanvasGroup"),
            new("UI2D/LoginPanel/Fields/ForgotPassword", "Button"),
            new("UI2D/LoginPanel/Fields/ForgotPassword/Label", "TextMeshProUGUI", ("text", "Forgot password?")),
            new("UI2D/LoginPanel/StayLoggedIn", "Toggle"),
            new("UI2D/LoginPanel/StayLoggedIn/Label", "TextMeshProUGUI", ("text", "Stay logged in")),
            new("UI2D/LoginPanel/LogIn", "Button"),
            new("UI2D/LoginPanel/LogIn/Label", "TextMeshProUGUI", ("text", "Log in")),
            new("UI2D/LoginPanel/BookADemo", "Button"),
            new("UI2D/LoginPanel/BookADemo/Label", "TextMeshProUGUI", ("text", "Book a demo")),

            // The intro's explanation of the controls, which goes on to the workspace list.
            new("UI2D/ControlExplanation", "ControlExplanationController"),
            new("UI2D/ControlExplanation/Continue", "Button",
                ("onClick", new SceneCall("UI2D/ControlExplanation", "ControlExplanationController", "ContinueFromControlExplanation"))),
            new("UI2D/ControlExplanation/Continue/Label", "TextMeshProUGUI", ("text", "Continue")),

            // The workspace list after the login: a section per organisation with a button per workspace,
            // made from the prefabs below (kept under an inactive object, as prefabs are outside the scene).
            new("UI2D/WorkspaceSelection", "WorkspaceSelectionController",
                ("_workspacesParent", new SceneRef("UI2D/WorkspaceSelection/List")),
                ("_workspaceButtonTemplate", new SceneRef("UI2D/Prefabs/Workspace")), ("_sectionPrefab", new SceneRef("UI2D/Prefabs/Organization")),
                ("_logoutButton", new SceneRef("UI2D/WorkspaceSelection/LogOut")), ("_backButton", new SceneRef("UI2D/WorkspaceSelection/Back"))),
            new("UI2D/WorkspaceSelection/Title", "TextMeshProUGUI", ("text", "Workspaces")),
            new("UI2D/WorkspaceSelection/List", "RectTransform"),
            new("UI2D/WorkspaceSelection/Back", "Button"),
            new("UI2D/WorkspaceSelection/Back/Label", "TextMeshProUGUI", ("text", "Back")),
            new("UI2D/WorkspaceSelection/LogOut", "Button"),
            new("UI2D/WorkspaceSelection/LogOut/Label", "TextMeshProUGUI", ("text", "Log out")),
            new("UI2D/Prefabs", null) { Active = false },
            new("UI2D/Prefabs/Organization", "SectionListEntry",
                ("_title", new SceneRef("UI2D/Prefabs/Organization/Title")), ("_childParent", new SceneRef("UI2D/Prefabs/Organization/Workspaces"))),
            new("UI2D/Prefabs/Organization/Title", "TextMeshProUGUI"),
            new("UI2D/Prefabs/Organization/Workspaces", "RectTransform"),
            new("UI2D/Prefabs/Workspace", "Button"),
            new("UI2D/Prefabs/Workspace", "WorkspaceSelectionButton",
                ("_workspace", new SceneRef("UI2D/Prefabs/Workspace/Label")), ("_button", new SceneRef("UI2D/Prefabs/Workspace"))),
            new("UI2D/Prefabs/Workspace/Label", "TextMeshProUGUI"),
            // An avatar configurator page's parts: the headline, the row of items and an item (its thumbnail, and its mark when picked).
            new("UI2D/Prefabs/AvatarHeadline", "TextMeshProUGUI"),
            new("UI2D/Prefabs/AvatarItems", "RectTransform"),
            new("UI2D/Prefabs/AvatarItem", "Button"),
            new("UI2D/Prefabs/AvatarItem", "AvatarCharacteristicsButton", ("_button", new SceneRef("UI2D/Prefabs/AvatarItem")),
                ("_icon", new SceneRef("UI2D/Prefabs/AvatarItem/Icon")), ("_backgroundImage", new SceneRef("UI2D/Prefabs/AvatarItem/Selected"))),
            new("UI2D/Prefabs/AvatarItem/Icon", "Image"),
            new("UI2D/Prefabs/AvatarItem/Selected", "TextMeshProUGUI", ("text", "Selected")) { Active = false },
            // The user's avatar SynergyAvatarManager spawns in a session through PhotonNetwork.Instantiate.
            new("UI2D/Prefabs/NetworkedAvatar", "PhotonView"),
            new("UI2D/Prefabs/NetworkedAvatar", "SynergyAvatar",
                ("_head", new SceneRef("UI2D/Prefabs/NetworkedAvatar/Head")), ("_equipmentRoot", new SceneRef("UI2D/Prefabs/NetworkedAvatar/Equipment")),
                ("_leftHandTrackerObject", new SceneRef("UI2D/Prefabs/NetworkedAvatar/LeftHand")), ("_rightHandTrackerObject", new SceneRef("UI2D/Prefabs/NetworkedAvatar/RightHand"))),
            new("UI2D/Prefabs/NetworkedAvatar", "SynergyAvatarController", ("_avatar", new SceneRef("UI2D/Prefabs/NetworkedAvatar"))),
            new("UI2D/Prefabs/NetworkedAvatar/Head", null),
            new("UI2D/Prefabs/NetworkedAvatar/Equipment", null),
            new("UI2D/Prefabs/NetworkedAvatar/LeftHand", null),
            new("UI2D/Prefabs/NetworkedAvatar/RightHand", null),

            // The session browser the user reaches in the joined workspace: its pages (the main menu, the new, saved,
            // live, training and offline space lists) in one browser frame, the side bar, search and sort, and the
            // launch menu of a space; its tiles are made from the prefabs below.
            new("UI2D/SessionBrowser", "SessionBrowser",
                ("_sessionEntryPrefab", new SceneRef("UI2D/Prefabs/SessionEntry")), ("_newSpaceEntryPrefab", new SceneRef("UI2D/Prefabs/NewSpaceEntry")), ("_existingSpaceEntryPrefab", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry")), ("_templateSpaceEntryPrefab", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry")), ("_mainMenuButtonPrefab", new SceneRef("UI2D/Prefabs/MainMenuButton")), ("_activeMeetingEntryPrefab", new SceneRef("UI2D/Prefabs/MeetingEntry")), ("_headlinePrefab", new SceneRef("UI2D/Prefabs/Headline")), ("_newRowPrefab", new SceneRef("UI2D/Prefabs/NewRow")), ("_browserFrame", new SceneRef("UI2D/SessionBrowser/Frame")), ("_sideBar", new SceneRef("UI2D/SessionBrowser/SideBar")), ("_searchField", new SceneRef("UI2D/SessionBrowser/SearchBar/Search")), ("_sessionSortDropdown", new SceneRef("UI2D/SessionBrowser/Sort")), ("_userNameText", new SceneRef("UI2D/SessionBrowser/UserName")), ("_userNameTextUserMenu", new SceneRef("UI2D/SessionBrowser/UserName")), ("_userBackendText", new SceneRef("UI2D/SessionBrowser/Backend")), ("_userBackendTextUserMenu", new SceneRef("UI2D/SessionBrowser/Backend")), ("_listOccluder", new SceneRef("UI2D/SessionBrowser/Occluder")), ("_noLiveMeetingsTextHolder", new SceneRef("UI2D/SessionBrowser/NoLiveMeetings")), ("_noPlannedMeetingsTextHolder", new SceneRef("UI2D/SessionBrowser/NoPlannedMeetings")), ("_listRectHolder", new SceneRef("UI2D/SessionBrowser/Frame")), ("_searchAndSortBar", new SceneRef("UI2D/SessionBrowser/SearchBar")), ("_searchOpenButton", new SceneRef("UI2D/SessionBrowser/SearchBar/Open")), ("_searchCloseButton", new SceneRef("UI2D/SessionBrowser/SearchBar/Close")), ("_btnBackFromNewSession", new SceneRef("UI2D/SessionBrowser/Back")), ("_btnBackFromLiveSession", new SceneRef("UI2D/SessionBrowser/Back")), ("_btnBackFromTrainingSpace", new SceneRef("UI2D/SessionBrowser/Back")), ("_logoutBtn", new SceneRef("UI2D/SessionBrowser/LogOut")), ("_mainMenuMode", new SceneRef("UI2D/SessionBrowser/Pages/MainMenu")), ("_joinSessionMode", new SceneRef("UI2D/SessionBrowser/Pages/Sessions")), ("_newSpaceMode", new SceneRef("UI2D/SessionBrowser/Pages/Spaces")), ("_trainingSpaceMode", new SceneRef("UI2D/SessionBrowser/Pages/Training")), ("_offlineSpaceMode", new SceneRef("UI2D/SessionBrowser/Pages/Offline")), ("_startNewSessionLayout", new SceneRef("UI2D/SessionBrowser/Launch")), ("_toggleableNewSessionBar", new SceneRef("UI2D/SessionBrowser/Pages/Spaces/Tabs")), ("_toggleableLiveSessionBar", new SceneRef("UI2D/SessionBrowser/Pages/Sessions/Tabs")), ("_toggleableTrainingSessionBar", new SceneRef("UI2D/SessionBrowser/Pages/Training/Tabs")), ("_screenSpaceOccluder", new SceneRef("UI2D/SessionBrowser/Occluder")), ("_pinPromptLayout", new SceneRef("UI2D/PinPrompt")), ("_pinPrompt", new SceneRef("UI2D/PinPrompt")), ("_userMenu", new SceneRef("UI2D/SessionBrowser/UserMenu")), ("_userMenuScript", new SceneRef("UI2D/SessionBrowser/UserMenu")),
                // The cards' pictures (assets outside the scene): none here, in the number the cards take.
                ("_crossPlatformSprites", new List<UnityEngine.Sprite>(new UnityEngine.Sprite[5])), ("_handheldOnlySprites", new List<UnityEngine.Sprite>(new UnityEngine.Sprite[4]))),
            new("UI2D/SessionBrowser/Frame", "RectTransform"),
            new("UI2D/SessionBrowser/Frame", "GenericBrowserFrame", ("_invisibleCloseBtn", new SceneRef("UI2D/SessionBrowser/Frame/CloseArea"))),
            new("UI2D/SessionBrowser/Frame/CloseArea", "Button") { Active = false },
            new("UI2D/SessionBrowser/SideBar", "RectTransform"),
            new("UI2D/SessionBrowser/SideBar", "GenericBrowserFrame"),
            new("UI2D/SessionBrowser/UserName", "TextMeshProUGUI"),
            new("UI2D/SessionBrowser/Backend", "TextMeshProUGUI"),
            new("UI2D/SessionBrowser/Occluder", null) { Active = false },
            new("UI2D/SessionBrowser/NoLiveMeetings", null) { Active = false },
            new("UI2D/SessionBrowser/NoPlannedMeetings", null) { Active = false },
            new("UI2D/SessionBrowser/SearchBar", null),
            new("UI2D/SessionBrowser/SearchBar/Search", "TMP_InputField", ("textComponent", new SceneRef("UI2D/SessionBrowser/SearchBar/Search/Text"))),
            new("UI2D/SessionBrowser/SearchBar/Search/Text", "TextMeshProUGUI"),
            new("UI2D/SessionBrowser/SearchBar/Open", "Button"),
            new("UI2D/SessionBrowser/SearchBar/Close", "Button"),
            new("UI2D/SessionBrowser/Sort", "RectTransform"),
            new("UI2D/SessionBrowser/Sort", "ThumbnailSortDropdown", ("_sortBtnPrefab", new SceneRef("UI2D/Prefabs/SortButton")), ("_sortMenuRectTransform", new SceneRef("UI2D/SessionBrowser/Sort")), ("_sortMenuOpenBtn", new SceneRef("UI2D/SessionBrowser/Sort/Open")), ("_sortMenuVisual", new SceneRef("UI2D/SessionBrowser/Sort/Menu")), ("_sortMenuList", new SceneRef("UI2D/SessionBrowser/Sort/List")), ("_invisibleCloseBtn", new SceneRef("UI2D/SessionBrowser/Sort/Menu/Close"))),
            new("UI2D/SessionBrowser/Sort/Open", "Button"),
            new("UI2D/SessionBrowser/Sort/Menu", null) { Active = false },
            new("UI2D/SessionBrowser/Sort/Menu/Close", "Button"),
            new("UI2D/SessionBrowser/Sort/List", "RectTransform"),
            new("UI2D/SessionBrowser/Back", "Button"),
            new("UI2D/SessionBrowser/Back/Label", "TextMeshProUGUI", ("text", "Back")),
            new("UI2D/SessionBrowser/LogOut", "Button"),
            new("UI2D/SessionBrowser/LogOut/Label", "TextMeshProUGUI", ("text", "Log out")),
            new("UI2D/SessionBrowser/Pages/MainMenu", null),
            new("UI2D/SessionBrowser/Pages/Sessions", null),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs", "ToggleableSessionBar", ("_toggleableBtns", new SceneRef[] { new SceneRef("UI2D/SessionBrowser/Pages/Sessions/Tabs/Session"), new SceneRef("UI2D/SessionBrowser/Pages/Sessions/Tabs/Planned") })),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Session", "Button"),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Session", "ToggleableSessionBtn", ("_tabToActivate", "Session"), ("_button", new SceneRef("UI2D/SessionBrowser/Pages/Sessions/Tabs/Session")), ("_hightLightBar", new SceneRef("UI2D/SessionBrowser/Pages/Sessions/Tabs/Session/Highlight")), ("_textField", new SceneRef("UI2D/SessionBrowser/Pages/Sessions/Tabs/Session/Label")), ("_additionalObjects", new SceneRef[0])),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Session/Label", "TextMeshProUGUI", ("text", "Live")),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Session/Label", "StylableText"),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Session/Highlight", null),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Planned", "Button"),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Planned", "ToggleableSessionBtn", ("_tabToActivate", "Planned"), ("_button", new SceneRef("UI2D/SessionBrowser/Pages/Sessions/Tabs/Planned")), ("_hightLightBar", new SceneRef("UI2D/SessionBrowser/Pages/Sessions/Tabs/Planned/Highlight")), ("_textField", new SceneRef("UI2D/SessionBrowser/Pages/Sessions/Tabs/Planned/Label")), ("_additionalObjects", new SceneRef[0])),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Planned/Label", "TextMeshProUGUI", ("text", "Planned")),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Planned/Label", "StylableText"),
            new("UI2D/SessionBrowser/Pages/Sessions/Tabs/Planned/Highlight", null),
            new("UI2D/SessionBrowser/Pages/Spaces", null),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs", "ToggleableSessionBar", ("_toggleableBtns", new SceneRef[] { new SceneRef("UI2D/SessionBrowser/Pages/Spaces/Tabs/NewSpace"), new SceneRef("UI2D/SessionBrowser/Pages/Spaces/Tabs/ExistingSpace") })),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/NewSpace", "Button"),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/NewSpace", "ToggleableSessionBtn", ("_tabToActivate", "NewSpace"), ("_button", new SceneRef("UI2D/SessionBrowser/Pages/Spaces/Tabs/NewSpace")), ("_hightLightBar", new SceneRef("UI2D/SessionBrowser/Pages/Spaces/Tabs/NewSpace/Highlight")), ("_textField", new SceneRef("UI2D/SessionBrowser/Pages/Spaces/Tabs/NewSpace/Label")), ("_additionalObjects", new SceneRef[0])),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/NewSpace/Label", "TextMeshProUGUI", ("text", "New")),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/NewSpace/Label", "StylableText"),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/NewSpace/Highlight", null),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/ExistingSpace", "Button"),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/ExistingSpace", "ToggleableSessionBtn", ("_tabToActivate", "ExistingSpace"), ("_button", new SceneRef("UI2D/SessionBrowser/Pages/Spaces/Tabs/ExistingSpace")), ("_hightLightBar", new SceneRef("UI2D/SessionBrowser/Pages/Spaces/Tabs/ExistingSpace/Highlight")), ("_textField", new SceneRef("UI2D/SessionBrowser/Pages/Spaces/Tabs/ExistingSpace/Label")), ("_additionalObjects", new SceneRef[0])),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/ExistingSpace/Label", "TextMeshProUGUI", ("text", "Saved")),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/ExistingSpace/Label", "StylableText"),
            new("UI2D/SessionBrowser/Pages/Spaces/Tabs/ExistingSpace/Highlight", null),
            new("UI2D/SessionBrowser/Pages/Training", null),
            new("UI2D/SessionBrowser/Pages/Training/Tabs", "ToggleableSessionBar", ("_toggleableBtns", new SceneRef[] { new SceneRef("UI2D/SessionBrowser/Pages/Training/Tabs/TrainingSpaces"), new SceneRef("UI2D/SessionBrowser/Pages/Training/Tabs/TemplateSpace") })),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TrainingSpaces", "Button"),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TrainingSpaces", "ToggleableSessionBtn", ("_tabToActivate", "TrainingSpaces"), ("_button", new SceneRef("UI2D/SessionBrowser/Pages/Training/Tabs/TrainingSpaces")), ("_hightLightBar", new SceneRef("UI2D/SessionBrowser/Pages/Training/Tabs/TrainingSpaces/Highlight")), ("_textField", new SceneRef("UI2D/SessionBrowser/Pages/Training/Tabs/TrainingSpaces/Label")), ("_additionalObjects", new SceneRef[0])),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TrainingSpaces/Label", "TextMeshProUGUI", ("text", "Training")),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TrainingSpaces/Label", "StylableText"),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TrainingSpaces/Highlight", null),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TemplateSpace", "Button"),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TemplateSpace", "ToggleableSessionBtn", ("_tabToActivate", "TemplateSpace"), ("_button", new SceneRef("UI2D/SessionBrowser/Pages/Training/Tabs/TemplateSpace")), ("_hightLightBar", new SceneRef("UI2D/SessionBrowser/Pages/Training/Tabs/TemplateSpace/Highlight")), ("_textField", new SceneRef("UI2D/SessionBrowser/Pages/Training/Tabs/TemplateSpace/Label")), ("_additionalObjects", new SceneRef[0])),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TemplateSpace/Label", "TextMeshProUGUI", ("text", "Templates")),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TemplateSpace/Label", "StylableText"),
            new("UI2D/SessionBrowser/Pages/Training/Tabs/TemplateSpace/Highlight", null),
            new("UI2D/SessionBrowser/Pages/Offline", null),
            new("UI2D/SessionBrowser/UserMenu", "UserMenu", ("_background", new SceneRef("UI2D/SessionBrowser/UserMenu/Background")), ("_rootMenuCanvasGroup", new SceneRef("UI2D/SessionBrowser/UserMenu/Root")), ("_workspaceMenuCanvasGroup", new SceneRef("UI2D/SessionBrowser/UserMenu/Workspaces")), ("_analyticsCanvasGroup", new SceneRef("UI2D/SessionBrowser/UserMenu/Analytics")), ("_changeWorkspaceButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/ChangeWorkspace")), ("_manageWorkspaceButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/ManageWorkspace")), ("_tipsTricksButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/TipsTricks")), ("_goOfflineButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/GoOffline")), ("_procedureBuilderButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/ProcedureBuilder")), ("_nameAvatarButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/NameAvatar")), ("_legalAnalyticsButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/LegalAnalytics")), ("_termsConditionsButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/TermsConditions")), ("_mozillaLicenseButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/MozillaLicense")), ("_apacheLicenseButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/ApacheLicense")), ("_deleteUserButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/DeleteUser")), ("_optOutAnalyticsButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/OptOutAnalytics")), ("_exitOfflineModeBtn", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/ExitOfflineMode")), ("_tipsTricksCloseButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/TipsTricksClose")), ("_closeButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/Close")), ("_closeWorkspaceSelectionButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/CloseWorkspaceSelection")), ("_closeLegalAnalyticsButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/CloseLegalAnalytics")), ("_fullScreenCloseButton", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/FullScreenClose")), ("_unityAnalytics", new SceneRef("UI2D/SessionBrowser/UserMenu/Analytics/UnityAnalytics")), ("_optOutAnalyticsToggle", new SceneRef("UI2D/SessionBrowser/UserMenu/Analytics/OptOut")), ("_rootMenu", new SceneRef("UI2D/SessionBrowser/UserMenu/RootMenu")), ("_tipsTricksDisplay", new SceneRef("UI2D/SessionBrowser/UserMenu/TipsTricksDisplay")), ("_downloadSpacesForOfflineMenu", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu")), ("_procedureBuilderMenu", new SceneRef("UI2D/SessionBrowser/UserMenu/ProcedureBuilderMenu")), ("_mainMenuUiRect", new SceneRef("UI2D/SessionBrowser/UserMenu/Root")), ("_versionText", new SceneRef("UI2D/SessionBrowser/UserMenu/Root/Version"))),
            // The user's name opens the user menu.
            new("UI2D/SessionBrowser/UserName", "Button", ("onClick", new SceneCall("UI2D/SessionBrowser/UserMenu", "UserMenu", "OpenMenu"))),
            new("UI2D/SessionBrowser/UserMenu/Background", "CanvasGroup"),
            new("UI2D/SessionBrowser/UserMenu/Root", "CanvasGroup"),
            new("UI2D/SessionBrowser/UserMenu/Workspaces", "CanvasGroup"),
            new("UI2D/SessionBrowser/UserMenu/Analytics", "CanvasGroup"),
            new("UI2D/SessionBrowser/UserMenu/Root/ChangeWorkspace", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/ManageWorkspace", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/TipsTricks", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/GoOffline", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/GoOffline/Label", "TextMeshProUGUI", ("text", "Go offline")),
            new("UI2D/SessionBrowser/UserMenu/Root/ProcedureBuilder", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/NameAvatar", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/LegalAnalytics", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/TermsConditions", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/MozillaLicense", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/ApacheLicense", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/DeleteUser", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/DeleteUser/Label", "TextMeshProUGUI", ("text", "Delete user")),
            new("UI2D/SessionBrowser/UserMenu/Root/OptOutAnalytics", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/ExitOfflineMode", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/TipsTricksClose", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/Close", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/CloseWorkspaceSelection", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/CloseLegalAnalytics", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Root/FullScreenClose", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Analytics/UnityAnalytics", "Button"),
            new("UI2D/SessionBrowser/UserMenu/Analytics/OptOut", "Toggle"),
            new("UI2D/SessionBrowser/UserMenu/RootMenu", null),
            new("UI2D/SessionBrowser/UserMenu/TipsTricksDisplay", null),
            // The offline download menu (Go offline): the workspace's training spaces as tiles, a pressed one downloaded
            // with its progress in the side list; Go offline once every download is done. It hides itself at its start.
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu", "DownloadSpaceOfflineBrowser",
                ("_spaceEntry", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry")), ("_spaceEntryIphone", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry")),
                ("_progressHolder", new SceneRef("UI2D/Prefabs/DownloadProgress")), ("_progressHolderIphone", new SceneRef("UI2D/Prefabs/DownloadProgress")),
                ("_searchButton", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SearchBar/Open")), ("_clearSearchButton", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SearchBar/Clear")),
                ("_closeBtn", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Close")), ("_closeWindowBackgroundBtn", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Background")),
                ("_goOfflineButton", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/GoOffline")), ("_searchField", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SearchBar/Search")),
                ("_sortDropdown", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort")), ("_browserFrame", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Frame")),
                ("_selectSpacesMsg", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SelectSpaces")), ("_goOfflineButtonTooltip", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/GoOffline")),
                ("_sideBarList", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Downloads"))),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Background", "Button"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Title", "TextMeshProUGUI", ("text", "Download spaces for offline use")),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Frame", "RectTransform"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Frame", "GenericBrowserFrame"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SearchBar/Search", "TMP_InputField", ("textComponent", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SearchBar/Search/Text"))),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SearchBar/Search/Text", "TextMeshProUGUI"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SearchBar/Open", "Button"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SearchBar/Clear", "Button"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort", "RectTransform"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort", "ThumbnailSortDropdown", ("_sortBtnPrefab", new SceneRef("UI2D/Prefabs/SortButton")), ("_sortMenuRectTransform", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort")), ("_sortMenuOpenBtn", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort/Open")), ("_sortMenuVisual", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort/Menu")), ("_sortMenuList", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort/List")), ("_invisibleCloseBtn", new SceneRef("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort/Menu/Close"))),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort/Open", "Button"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort/Menu", null) { Active = false },
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort/Menu/Close", "Button"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Sort/List", "RectTransform"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Downloads", "RectTransform"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/SelectSpaces", "TextMeshProUGUI", ("text", "Select training spaces to download")),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/GoOffline", "Button"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/GoOffline", "SynergyTooltipTrigger"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/GoOffline/Label", "TextMeshProUGUI", ("text", "Go offline")),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Close", "Button"),
            new("UI2D/SessionBrowser/UserMenu/DownloadSpacesForOfflineMenu/Close/Label", "TextMeshProUGUI", ("text", "Close")),
            new("UI2D/Prefabs/DownloadProgress", "RectTransform"),
            new("UI2D/Prefabs/DownloadProgress", "DownloadSpaceProgressHolder", ("_thumbnailHolder", new SceneRef("UI2D/Prefabs/DownloadProgress/Thumbnail")), ("_spaceName", new SceneRef("UI2D/Prefabs/DownloadProgress/Name")), ("_removeButton", new SceneRef("UI2D/Prefabs/DownloadProgress/Remove")), ("_progressBar", new SceneRef("UI2D/Prefabs/DownloadProgress/Progress"))),
            new("UI2D/Prefabs/DownloadProgress/Thumbnail", "Image"),
            new("UI2D/Prefabs/DownloadProgress/Name", "TextMeshProUGUI"),
            new("UI2D/Prefabs/DownloadProgress/Remove", "Button"),
            new("UI2D/Prefabs/DownloadProgress/Progress", "Image"),
            new("UI2D/SessionBrowser/UserMenu/Root", "RectTransform"),
            new("UI2D/SessionBrowser/UserMenu/Root/Version", "TextMeshProUGUI"),
            new("UI2D/SessionBrowser/Launch", "StartNewSessionMenu", ("_thumbnailHolder", new SceneRef("UI2D/SessionBrowser/Launch/Thumbnail")), ("_placeholderThumbnailHolder", new SceneRef("UI2D/SessionBrowser/Launch/Placeholder")), ("_invisibleCloseBtn", new SceneRef("UI2D/SessionBrowser/Launch/CloseArea")), ("_cancelButton", new SceneRef("UI2D/SessionBrowser/Launch/Cancel")), ("_startNewSessionBtn", new SceneRef("UI2D/SessionBrowser/Launch/Start")), ("_spaceNameTextField", new SceneRef("UI2D/SessionBrowser/Launch/SpaceName")), ("_usernameText", new SceneRef("UI2D/SessionBrowser/Launch/UserName")), ("_sessionNameInputField", new SceneRef("UI2D/SessionBrowser/Launch/SessionName")), ("_passwordInputField", new SceneRef("UI2D/SessionBrowser/Launch/Password")), ("_passwordOffUI", new SceneRef("UI2D/SessionBrowser/Launch/PasswordOff")), ("_passwordOnUI", new SceneRef("UI2D/SessionBrowser/Launch/PasswordOn")), ("_noAddressablePanel", new SceneRef("UI2D/SessionBrowser/Launch/NoAddressable")), ("_noAddressableText", new SceneRef("UI2D/SessionBrowser/Launch/NoAddressable/Text")), ("_pleaseWaitUi", new SceneRef("UI2D/SessionBrowser/Launch/PleaseWait"))) { Active = false },
            new("UI2D/SessionBrowser/Launch/Thumbnail", "Image"),
            new("UI2D/SessionBrowser/Launch/Placeholder", null),
            new("UI2D/SessionBrowser/Launch/CloseArea", "Button"),
            new("UI2D/SessionBrowser/Launch/SpaceName", "TextMeshProUGUI"),
            new("UI2D/SessionBrowser/Launch/UserName", "TextMeshProUGUI"),
            new("UI2D/SessionBrowser/Launch/SessionName", "TMP_InputField"),
            new("UI2D/SessionBrowser/Launch/Password", "TMP_InputField"),
            new("UI2D/SessionBrowser/Launch/PasswordOff", null),
            new("UI2D/SessionBrowser/Launch/PasswordOn", null),
            new("UI2D/SessionBrowser/Launch/Cancel", "Button"),
            new("UI2D/SessionBrowser/Launch/Cancel/Label", "TextMeshProUGUI", ("text", "Cancel")),
            new("UI2D/SessionBrowser/Launch/Start", "Button"),
            new("UI2D/SessionBrowser/Launch/Start/Label", "TextMeshProUGUI", ("text", "Start")),
            new("UI2D/SessionBrowser/Launch/NoAddressable", null) { Active = false },
            new("UI2D/SessionBrowser/Launch/NoAddressable/Text", "TextMeshProUGUI"),
            new("UI2D/SessionBrowser/Launch/PleaseWait", null) { Active = false },
            new("UI2D/Prefabs/NewSpaceEntry", "RectTransform"),
            new("UI2D/Prefabs/NewSpaceEntry", "NewSpaceEntryUI", ("_spaceName", new SceneRef("UI2D/Prefabs/NewSpaceEntry/Name")), ("_description", new SceneRef("UI2D/Prefabs/NewSpaceEntry/Description")), ("_launchBtn", new SceneRef("UI2D/Prefabs/NewSpaceEntry"))),
            new("UI2D/Prefabs/NewSpaceEntry", "Button"),
            new("UI2D/Prefabs/NewSpaceEntry/Name", "TextMeshProUGUI"),
            new("UI2D/Prefabs/NewSpaceEntry/Description", "TextMeshProUGUI"),
            new("UI2D/Prefabs/ExistingSpaceEntry", "RectTransform"),
            new("UI2D/Prefabs/ExistingSpaceEntry", "ExistingSpaceEntryUI", ("_launchBtn", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry")), ("_spaceName", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Name")), ("_description", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Description")), ("_renameBtn", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Rename")), ("_duplicateBtn", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Duplicate")), ("_deleteBtn", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Delete")), ("_setFeaturedBtn", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Feature")), ("_unFeatureBtn", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Unfeature")), ("_buttonLessFeatured", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Featured")), ("_featuredStateImage", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Featured")), ("_buttonPermissionOccluder", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Occluder"))),
            new("UI2D/Prefabs/ExistingSpaceEntry", "Button"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Name", "TextMeshProUGUI"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Description", "TextMeshProUGUI"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Rename", "Button"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Duplicate", "Button"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Delete", "Button"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Feature", "Button"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Unfeature", "Button"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Featured", "Image"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Occluder", null) { Active = false },
            // The occluder tells a user without the permission why the card's buttons are off.
            new("UI2D/Prefabs/ExistingSpaceEntry/Occluder", "Button"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Occluder", "HandheldOnlyInfo", ("_button", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Occluder")), ("_text", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Occluder/Text")), ("_shakeAnimation", new SceneRef("UI2D/Prefabs/ExistingSpaceEntry/Occluder/Icon"))),
            new("UI2D/Prefabs/ExistingSpaceEntry/Occluder/Icon", "Animation"),
            new("UI2D/Prefabs/ExistingSpaceEntry/Occluder/Text", "TextMeshProUGUI"),
            new("UI2D/Prefabs/SessionEntry", "RectTransform"),
            new("UI2D/Prefabs/SessionEntry", "SessionEntryUI", ("_sessionName", new SceneRef("UI2D/Prefabs/SessionEntry/Name")), ("_creatorName", new SceneRef("UI2D/Prefabs/SessionEntry/Creator")), ("_playerAmount", new SceneRef("UI2D/Prefabs/SessionEntry/Players")), ("_startSessionBtn", new SceneRef("UI2D/Prefabs/SessionEntry")), ("_loadingOverlay", new SceneRef("UI2D/Prefabs/SessionEntry/Loading")), ("_hoverOverlay", new SceneRef("UI2D/Prefabs/SessionEntry/Hover")), ("_passwordSubmitBtn", new SceneRef("UI2D/Prefabs/SessionEntry/Password/Submit")), ("_passwordInputField", new SceneRef("UI2D/Prefabs/SessionEntry/Password/Input")), ("_passwordProtectedUI", new SceneRef("UI2D/Prefabs/SessionEntry/Password")), ("_openSessionUI", new SceneRef("UI2D/Prefabs/SessionEntry/Open")), ("_passwordSessionUI", new SceneRef("UI2D/Prefabs/SessionEntry/Password"))),
            new("UI2D/Prefabs/SessionEntry", "Button"),
            new("UI2D/Prefabs/SessionEntry/Name", "TextMeshProUGUI"),
            new("UI2D/Prefabs/SessionEntry/Creator", "TextMeshProUGUI"),
            new("UI2D/Prefabs/SessionEntry/Players", "TextMeshProUGUI"),
            new("UI2D/Prefabs/SessionEntry/Loading", null) { Active = false },
            new("UI2D/Prefabs/SessionEntry/Hover", null) { Active = false },
            new("UI2D/Prefabs/SessionEntry/Password", null) { Active = false },
            new("UI2D/Prefabs/SessionEntry/Open", null) { Active = false },
            new("UI2D/Prefabs/SessionEntry/Password/Submit", "Button"),
            new("UI2D/Prefabs/SessionEntry/Password/Input", "TMP_InputField"),
            // A meeting's card (planned, about to start or live), its start button joining the meeting.
            new("UI2D/Prefabs/MeetingEntry", "RectTransform"),
            new("UI2D/Prefabs/MeetingEntry", "Button"),
            new("UI2D/Prefabs/MeetingEntry", "MeetingsEntryUI", ("_thumbnail", new SceneRef("UI2D/Prefabs/MeetingEntry/Mask/Thumbnail")), ("_mask", new SceneRef("UI2D/Prefabs/MeetingEntry/Mask")), ("_generalOverlay", new SceneRef("UI2D/Prefabs/MeetingEntry/Overlay")), ("_startButton", new SceneRef("UI2D/Prefabs/MeetingEntry")), ("_hoverElement", new SceneRef("UI2D/Prefabs/MeetingEntry")), ("_title", new SceneRef("UI2D/Prefabs/MeetingEntry/Mask/Title/Text")), ("_scheduledTime", new SceneRef("UI2D/Prefabs/MeetingEntry/Mask/Time")), ("_participantNumber", new SceneRef("UI2D/Prefabs/MeetingEntry/Mask/Participants/Text")), ("_inactiveOverlayParent", new SceneRef("UI2D/Prefabs/MeetingEntry/Planned")), ("_timeToMeetingText", new SceneRef("UI2D/Prefabs/MeetingEntry/Planned/TimeTo")), ("_aboutToStartOverlay", new SceneRef("UI2D/Prefabs/MeetingEntry/AboutToStart")), ("_aboutToStartTime", new SceneRef("UI2D/Prefabs/MeetingEntry/AboutToStart/Time")), ("_liveNowOverlay", new SceneRef("UI2D/Prefabs/MeetingEntry/LiveNow"))),
            new("UI2D/Prefabs/MeetingEntry", "OnHoverElement"),
            new("UI2D/Prefabs/MeetingEntry/Mask/Thumbnail", "Image"),
            new("UI2D/Prefabs/MeetingEntry/Mask/Title/Text", "TextMeshProUGUI"),
            new("UI2D/Prefabs/MeetingEntry/Mask/Time", "TextMeshProUGUI"),
            new("UI2D/Prefabs/MeetingEntry/Mask/Participants/Text", "TextMeshProUGUI"),
            new("UI2D/Prefabs/MeetingEntry/Overlay", null),
            new("UI2D/Prefabs/MeetingEntry/Planned", null),
            new("UI2D/Prefabs/MeetingEntry/Planned/TimeTo", "TextMeshProUGUI"),
            new("UI2D/Prefabs/MeetingEntry/AboutToStart", null),
            new("UI2D/Prefabs/MeetingEntry/AboutToStart/Time", "TextMeshProUGUI"),
            new("UI2D/Prefabs/MeetingEntry/LiveNow", null),
            new("UI2D/Prefabs/MainMenuButton", "RectTransform"),
            new("UI2D/Prefabs/MainMenuButton", "MainMenuButtonDisplay", ("_button", new SceneRef("UI2D/Prefabs/MainMenuButton")), ("_image", new SceneRef("UI2D/Prefabs/MainMenuButton/Image")), ("_subtitle", new SceneRef("UI2D/Prefabs/MainMenuButton/Subtitle")), ("_handheldOnly", new SceneRef("UI2D/Prefabs/MainMenuButton/HandheldOnly")), ("_sessionCount", new SceneRef("UI2D/Prefabs/MainMenuButton/Count")), ("_title", new SceneRef("UI2D/Prefabs/MainMenuButton/Title")), ("_buttonEffect", new SceneRef("UI2D/Prefabs/MainMenuButton"))),
            new("UI2D/Prefabs/MainMenuButton", "MainMenuButtonEffect", ("_objectToZoom", new SceneRef("UI2D/Prefabs/MainMenuButton/Image")), ("_subtitleText", new SceneRef("UI2D/Prefabs/MainMenuButton/Subtitle")),
                ("_subtitleTwoText", new SceneRef("UI2D/Prefabs/MainMenuButton/Subtitle")), ("_textParent", new SceneRef("UI2D/Prefabs/MainMenuButton")), ("_textBackgroundRect", new SceneRef("UI2D/Prefabs/MainMenuButton/Image"))),
            new("UI2D/Prefabs/MainMenuButton", "Button"),
            new("UI2D/Prefabs/MainMenuButton/Title", "TextMeshProUGUI"),
            new("UI2D/Prefabs/MainMenuButton/Image", "RectTransform"),
            new("UI2D/Prefabs/MainMenuButton/Image", "Image"),
            new("UI2D/Prefabs/MainMenuButton/Subtitle", "TextMeshProUGUI"),
            new("UI2D/Prefabs/MainMenuButton/HandheldOnly", "Button") { Active = false },
            new("UI2D/Prefabs/MainMenuButton/HandheldOnly", "HandheldOnlyInfo", ("_button", new SceneRef("UI2D/Prefabs/MainMenuButton/HandheldOnly")), ("_text", new SceneRef("UI2D/Prefabs/MainMenuButton/HandheldOnly/Text")), ("_shakeAnimation", new SceneRef("UI2D/Prefabs/MainMenuButton/HandheldOnly/Icon"))),
            new("UI2D/Prefabs/MainMenuButton/HandheldOnly/Icon", "Animation"),
            new("UI2D/Prefabs/MainMenuButton/HandheldOnly/Text", "TextMeshProUGUI"),
            new("UI2D/Prefabs/MainMenuButton/Count", "TextMeshProUGUI"),
            new("UI2D/Prefabs/Headline", "RectTransform"),
            new("UI2D/Prefabs/Headline/Title", "TextMeshProUGUI"),
            new("UI2D/Prefabs/NewRow", "RectTransform"),
            new("UI2D/Prefabs/SortButton", "RectTransform"),
            new("UI2D/Prefabs/SortButton", "Button"),
            new("UI2D/Prefabs/SortButton", "ThumbnailSortButton", ("_sortingModeLabel", new SceneRef("UI2D/Prefabs/SortButton/Label")), ("_sortImage", new SceneRef("UI2D/Prefabs/SortButton/Icon"))),
            new("UI2D/Prefabs/SortButton/Label", "TextMeshProUGUI"),
            new("UI2D/Prefabs/SortButton/Icon", "Image"),

            // The PIN prompt: its six character slots mirror a hidden input field, which takes the
            // on-screen keyboard's keys while it has the focus.
            new("UI2D/PinPrompt", "PinPrompt",
                ("_inputFieldHandler", new SceneRef("UI2D/PinPrompt/Pin")), ("_pinPromptParent", new SceneRef("UI2D/PinPrompt")),
                ("_mainCloseButton", new SceneRef("UI2D/PinPrompt/Close")), ("_closeImmediateButton", new SceneRef("UI2D/PinPrompt/CloseNow")),
                ("_closePreviewImmediateButton", new SceneRef("UI2D/PinPrompt/Preview/CloseNow")),
                ("_instructionText", new SceneRef("UI2D/PinPrompt/Instruction")), ("_wrongPinText", new SceneRef("UI2D/PinPrompt/WrongPin")),
                ("_inputFormAnimation", new SceneRef("UI2D/PinPrompt/Pin")), ("_inputFormCanvasGroup", new SceneRef("UI2D/PinPrompt/Pin")),
                ("_loadingSpinner", new SceneRef("UI2D/PinPrompt/Spinner")),
                ("_previewParent", new SceneRef("UI2D/PinPrompt/Preview")), ("_enterButton", new SceneRef("UI2D/PinPrompt/Preview/Enter")),
                ("_previewCloseButton", new SceneRef("UI2D/PinPrompt/Preview/Close")), ("_previewImage", new SceneRef("UI2D/PinPrompt/Preview/Image")),
                ("_spaceTitle", new SceneRef("UI2D/PinPrompt/Preview/Title")),
                ("_closePopupParent", new SceneRef("UI2D/PinPrompt/ClosePopup")), ("_confirmCloseButton", new SceneRef("UI2D/PinPrompt/ClosePopup/Confirm")),
                ("_ignoreCloseButton", new SceneRef("UI2D/PinPrompt/ClosePopup/Ignore")), ("_fallbackThumbnail", FallbackThumbnail)),
            new("UI2D/PinPrompt/Instruction", "TextMeshProUGUI", ("text", "Enter the code of the space")),
            new("UI2D/PinPrompt/WrongPin", "TextMeshProUGUI"),
            new("UI2D/PinPrompt/Close", "Button"),
            new("UI2D/PinPrompt/CloseNow", "Button"),
            new("UI2D/PinPrompt/Spinner", null) { Active = false },
            new("UI2D/PinPrompt/Preview", null) { Active = false },
            new("UI2D/PinPrompt/Preview/Title", "TextMeshProUGUI"),
            new("UI2D/PinPrompt/Preview/Image", "Image"),
            new("UI2D/PinPrompt/Preview/Enter", "Button"),
            new("UI2D/PinPrompt/Preview/Enter/Label", "TextMeshProUGUI", ("text", "Enter")),
            new("UI2D/PinPrompt/Preview/Close", "Button"),
            new("UI2D/PinPrompt/Preview/CloseNow", "Button"),
            new("UI2D/PinPrompt/ClosePopup", null) { Active = false },
            new("UI2D/PinPrompt/ClosePopup/Confirm", "Button"),
            new("UI2D/PinPrompt/ClosePopup/Ignore", "Button"),
            new("UI2D/PinPrompt/Pin", "PinInputFieldHandler",
                ("_firstInputchar", new SceneRef("UI2D/PinPrompt/Pin/Char1")), ("_secondInputChar", new SceneRef("UI2D/PinPrompt/Pin/Char2")),
                ("_thirdInputChar", new SceneRef("UI2D/PinPrompt/Pin/Char3")), ("_fourthInputChar", new SceneRef("UI2D/PinPrompt/Pin/Char4")),
                ("_fifthInputChar", new SceneRef("UI2D/PinPrompt/Pin/Char5")), ("_sixthInputChar", new SceneRef("UI2D/PinPrompt/Pin/Char6")),
                ("_hiddenInputField", new SceneRef("UI2D/PinPrompt/Pin/Input"))),
            // The prompt's clip the form shakes with when a PIN is refused.
            new("UI2D/PinPrompt/Pin", "Animation", ("clip", new UnityEngine.AnimationClip { name = "WrongPinAnimation", length = 0.5f })),
            new("UI2D/PinPrompt/Pin", "CanvasGroup"),
            new("UI2D/PinPrompt/Pin/Input", "TMP_InputField", ("textComponent", new SceneRef("UI2D/PinPrompt/Pin/Input/Text"))),
            new("UI2D/PinPrompt/Pin/Input/Text", "TextMeshProUGUI"),
            new("UI2D/PinPrompt/Pin/Char1", "PinInputChar", ("_displayText", new SceneRef("UI2D/PinPrompt/Pin/Char1/Text")), ("_inputOutline", new SceneRef("UI2D/PinPrompt/Pin/Char1/Outline")), ("_customCaret", new SceneRef("UI2D/PinPrompt/Pin/Char1/Caret"))),
            new("UI2D/PinPrompt/Pin/Char1/Text", "TextMeshProUGUI"),
            new("UI2D/PinPrompt/Pin/Char1/Outline", "Image"),
            new("UI2D/PinPrompt/Pin/Char1/Caret", "Image"),
            new("UI2D/PinPrompt/Pin/Char2", "PinInputChar", ("_displayText", new SceneRef("UI2D/PinPrompt/Pin/Char2/Text")), ("_inputOutline", new SceneRef("UI2D/PinPrompt/Pin/Char2/Outline")), ("_customCaret", new SceneRef("UI2D/PinPrompt/Pin/Char2/Caret"))),
            new("UI2D/PinPrompt/Pin/Char2/Text", "TextMeshProUGUI"),
            new("UI2D/PinPrompt/Pin/Char2/Outline", "Image"),
            new("UI2D/PinPrompt/Pin/Char2/Caret", "Image"),
            new("UI2D/PinPrompt/Pin/Char3", "PinInputChar", ("_displayText", new SceneRef("UI2D/PinPrompt/Pin/Char3/Text")), ("_inputOutline", new SceneRef("UI2D/PinPrompt/Pin/Char3/Outline")), ("_customCaret", new SceneRef("UI2D/PinPrompt/Pin/Char3/Caret"))),
            new("UI2D/PinPrompt/Pin/Char3/Text", "TextMeshProUGUI"),
            new("UI2D/PinPrompt/Pin/Char3/Outline", "Image"),
            new("UI2D/PinPrompt/Pin/Char3/Caret", "Image"),
            new("UI2D/PinPrompt/Pin/Char4", "PinInputChar", ("_displayText", new SceneRef("UI2D/PinPrompt/Pin/Char4/Text")), ("_inputOutline", new SceneRef("UI2D/PinPrompt/Pin/Char4/Outline")), ("_customCaret", new SceneRef("UI2D/PinPrompt/Pin/Char4/Caret"))),
            new("UI2D/PinPrompt/Pin/Char4/Text", "TextMeshProUGUI"),
            new("UI2D/PinPrompt/Pin/Char4/Outline", "Image"),
            new("UI2D/PinPrompt/Pin/Char4/Caret", "Image"),
            new("UI2D/PinPrompt/Pin/Char5", "PinInputChar", ("_displayText", new SceneRef("UI2D/PinPrompt/Pin/Char5/Text")), ("_inputOutline", new SceneRef("UI2D/PinPrompt/Pin/Char5/Outline")), ("_customCaret", new SceneRef("UI2D/PinPrompt/Pin/Char5/Caret"))),
            new("UI2D/PinPrompt/Pin/Char5/Text", "TextMeshProUGUI"),
            new("UI2D/PinPrompt/Pin/Char5/Outline", "Image"),
            new("UI2D/PinPrompt/Pin/Char5/Caret", "Image"),
            new("UI2D/PinPrompt/Pin/Char6", "PinInputChar", ("_displayText", new SceneRef("UI2D/PinPrompt/Pin/Char6/Text")), ("_inputOutline", new SceneRef("UI2D/PinPrompt/Pin/Char6/Outline")), ("_customCaret", new SceneRef("UI2D/PinPrompt/Pin/Char6/Caret"))),
            new("UI2D/PinPrompt/Pin/Char6/Text", "TextMeshProUGUI"),
            new("UI2D/PinPrompt/Pin/Char6/Outline", "Image"),
            new("UI2D/PinPrompt/Pin/Char6/Caret", "Image"),

            // Procedures in a space: the viewer spawner makes a procedure's viewer from these prefabs (its root, grabbable,
            // with the viewer's menu; the viewer with its player and panel; the question window and its answer row).
            // (The viewer root prefab and the spawner's list of viewer prefabs are in SessionMenu.)
            new("UI2D/Prefabs/ViewerRoot/UI", "ContentEditMenu", ("_viewerRoot", new SceneRef("UI2D/Prefabs/ViewerRoot"))),
            new("UI2D/Prefabs/ProcedureViewer", "ProcedurePrefabs", ("QuestionWindowPrefab", new SceneRef("UI2D/Prefabs/QuestionWindow"))),
            new("UI2D/Prefabs/ProcedureViewer", "ProcedurePlayer", ("_procedurePrefabs", new SceneRef("UI2D/Prefabs/ProcedureViewer")),
                ("_voiceGuidancePlayer", new SceneRef("UI2D/Prefabs/ProcedureViewer/Voice")), ("_elementsParent", new SceneRef("UI2D/Prefabs/ProcedureViewer/Elements")),
                ("_procedureHelpersParent", new SceneRef("UI2D/Prefabs/ProcedureViewer/Helpers"))),
            new("UI2D/Prefabs/ProcedureViewer", "ProcedureViewer", ("_text", new SceneRef("UI2D/Prefabs/ProcedureViewer/Title"))),
            new("UI2D/Prefabs/ProcedureViewer", "LocalizedFlagLibrary"),
            new("UI2D/Prefabs/ProcedureViewer/Title", "TextMeshProUGUI"),
            new("UI2D/Prefabs/ProcedureViewer/Voice", "AudioSource"),
            new("UI2D/Prefabs/ProcedureViewer/Voice", "VoiceGuidancePlayer", ("_audioSource", new SceneRef("UI2D/Prefabs/ProcedureViewer/Voice"))),
            new("UI2D/Prefabs/ProcedureViewer/Elements", "ElementsParent"),
            new("UI2D/Prefabs/ProcedureViewer/Helpers", null),
            new("UI2D/Prefabs/ProcedureViewer/Panel", "CanvasGroup"),
            new("UI2D/Prefabs/ProcedureViewer/Panel", "GraphicRaycaster"),
            new("UI2D/Prefabs/ProcedureViewer/Panel", "ProcedureUI",
                ("_lockedUI", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Locked")), ("_unlockedUI", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Unlocked")),
                ("_optionsMenu", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Options")), ("_playProcedureBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Play")),
                ("_prevOperationBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Previous")), ("_nextOperationBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Next")),
                ("_repeatSpeakBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Repeat")), ("_openOptionsBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/OpenOptions")),
                ("_closeOptionsBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Options/Close")), ("_closeOptionsBtnSmall", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Options/CloseSmall")),
                ("_OptionsGuidanceToggle", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Options/Guidance")), ("_optionsGuidanceBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Options/GuidanceButton")),
                ("_OptionsJumpStepToggle", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Options/Jump")), ("_optionsJumpStepBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Options/JumpButton")),
                ("_optionsResetBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Options/Reset")), ("_OptionsUnlockBtn", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Options/Unlock")),
                ("_guidanceText", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Scroll/Guidance")), ("_stepDropdownCurrentNr", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Step/Current")),
                ("_canvasGameObject", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel")), ("_canvasRaycaster", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel")),
                ("_scrollRect", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Scroll")), ("_repeatSpeakSpeakingGameObject", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Repeat/Speaking")),
                ("_languageSelectDropdown", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Language")), ("_goToStepDropdown", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Step")),
                ("_dropdownArrow", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Step/Arrow")), ("_dropdownBackground", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Language/Background")),
                ("_nextOperationTooltip", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Next")), ("_stepProgressBar", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Progress")),
                ("_groupTextHover", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Step/Current")), ("_speechIndicator", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Speech")),
                ("_volumeSliderOpenIcon", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Volume/Icon")), ("_volumeSlider", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Volume")),
                ("_volumeTxt", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Volume/Text"))),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Locked", null),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Unlocked", null),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Play", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Play/Label", "TextMeshProUGUI", ("text", "Play")),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Previous", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Previous/Label", "TextMeshProUGUI", ("text", "Previous")),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Next", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Next", "SynergyTooltipTrigger"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Next/Label", "TextMeshProUGUI", ("text", "Next")),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Repeat", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Repeat/Label", "TextMeshProUGUI", ("text", "Repeat")),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Repeat/Speaking", null) { Active = false },
            new("UI2D/Prefabs/ProcedureViewer/Panel/OpenOptions", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/OpenOptions/Label", "TextMeshProUGUI", ("text", "Options")),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options", null),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/Close", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/CloseSmall", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/Guidance", "Toggle"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/Guidance/Label", "TextMeshProUGUI", ("text", "Guidance")),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/GuidanceButton", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/Jump", "Toggle"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/Jump/Label", "TextMeshProUGUI", ("text", "Skip steps")),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/JumpButton", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/Reset", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/Reset/Label", "TextMeshProUGUI", ("text", "Reset")),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/Unlock", "Button"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Options/Unlock/Label", "TextMeshProUGUI", ("text", "Unlock")),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Scroll", "RectTransform"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Scroll", "ScrollRect", ("m_Viewport", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Scroll")),
                ("m_Content", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Scroll/Guidance"))),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Scroll/Guidance", "RectTransform"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Scroll/Guidance", "TextMeshProUGUI"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Step", "TMP_Dropdown"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Step", "ProcedureStepDropdownList", ("_contentParent", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Step/List")),
                ("_dropdown", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Step"))),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Step/Current", "TextMeshProUGUI"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Step/Current", "HoverHighlightText", ("_text", new SceneRef("UI2D/Prefabs/ProcedureViewer/Panel/Step/Current"))),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Step/List", "RectTransform"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Step/Arrow", null),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Language", "TMP_Dropdown"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Language/Background", null),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Progress", "Slider"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Speech", null),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Volume", "Slider"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Volume/Icon", "Image"),
            new("UI2D/Prefabs/ProcedureViewer/Panel/Volume/Text", "TextMeshProUGUI"),
            new("UI2D/Prefabs/QuestionWindow", "QuestionWindow",
                ("_questionHeadline", new SceneRef("UI2D/Prefabs/QuestionWindow/Headline")), ("_questionText", new SceneRef("UI2D/Prefabs/QuestionWindow/Question")),
                ("_answerParent", new SceneRef("UI2D/Prefabs/QuestionWindow/Answers")), ("_answerUIPrefab", new SceneRef("UI2D/Prefabs/Answer")),
                ("_confirmButton", new SceneRef("UI2D/Prefabs/QuestionWindow/Confirm")), ("_ghostBackOverlay", new SceneRef("UI2D/Prefabs/QuestionWindow/Ghost")),
                ("_feedbackOverlay", new SceneRef("UI2D/Prefabs/QuestionWindow/Feedback")), ("_yourCorrectSelectionParent", new SceneRef("UI2D/Prefabs/QuestionWindow/Feedback/Correct")),
                ("_yourWrongSelectionParent", new SceneRef("UI2D/Prefabs/QuestionWindow/Feedback/Wrong")), ("_missingSelectionParent", new SceneRef("UI2D/Prefabs/QuestionWindow/Feedback/Missing")),
                ("_missingTitleText", new SceneRef("UI2D/Prefabs/QuestionWindow/Feedback/MissingTitle")), ("_feedbackTextParent", new SceneRef("UI2D/Prefabs/QuestionWindow/Feedback/TextParent")),
                ("_feedbackText", new SceneRef("UI2D/Prefabs/QuestionWindow/Feedback/TextParent/Text")), ("_completeButton", new SceneRef("UI2D/Prefabs/QuestionWindow/Feedback/Complete")),
                ("_viewportLayoutGroup", new SceneRef("UI2D/Prefabs/QuestionWindow/Viewport")), ("_viewportContent", new SceneRef("UI2D/Prefabs/QuestionWindow/Viewport/Content")),
                ("PlacementHandle", new SceneRef("UI2D/Prefabs/QuestionWindow/Handle"))),
            new("UI2D/Prefabs/QuestionWindow/Headline", "TextMeshProUGUI", ("text", "Question")),
            new("UI2D/Prefabs/QuestionWindow/Question", "TextMeshProUGUI"),
            new("UI2D/Prefabs/QuestionWindow/Answers", "RectTransform"),
            new("UI2D/Prefabs/QuestionWindow/Confirm", "Button"),
            new("UI2D/Prefabs/QuestionWindow/Confirm/Label", "TextMeshProUGUI", ("text", "Confirm")),
            new("UI2D/Prefabs/QuestionWindow/Ghost", "RectTransform"),
            new("UI2D/Prefabs/QuestionWindow/Feedback", "RectTransform"),
            new("UI2D/Prefabs/QuestionWindow/Feedback/Correct", "RectTransform"),
            new("UI2D/Prefabs/QuestionWindow/Feedback/Wrong", "RectTransform"),
            new("UI2D/Prefabs/QuestionWindow/Feedback/Missing", "RectTransform"),
            new("UI2D/Prefabs/QuestionWindow/Feedback/MissingTitle", "TextMeshProUGUI"),
            new("UI2D/Prefabs/QuestionWindow/Feedback/TextParent", "RectTransform"),
            new("UI2D/Prefabs/QuestionWindow/Feedback/TextParent/Text", "TextMeshProUGUI"),
            new("UI2D/Prefabs/QuestionWindow/Feedback/Complete", "Button"),
            new("UI2D/Prefabs/QuestionWindow/Feedback/Complete/Label", "TextMeshProUGUI", ("text", "Complete")),
            new("UI2D/Prefabs/QuestionWindow/Viewport", "VerticalLayoutGroup"),
            new("UI2D/Prefabs/QuestionWindow/Viewport/Content", "RectTransform"),
            new("UI2D/Prefabs/QuestionWindow/Handle", null),
            new("UI2D/Prefabs/Answer", "RectTransform"),
            new("UI2D/Prefabs/Answer", "Button"),
            new("UI2D/Prefabs/Answer", "AnswerUI", ("_answerText", new SceneRef("UI2D/Prefabs/Answer/Text")), ("_singleToggle", new SceneRef("UI2D/Prefabs/Answer/Single")),
                ("_multiToggle", new SceneRef("UI2D/Prefabs/Answer/Multi")), ("_correctAnswer", new SceneRef("UI2D/Prefabs/Answer/Correct")),
                ("_wrongAnswer", new SceneRef("UI2D/Prefabs/Answer/Wrong")), ("_missingAnswer", new SceneRef("UI2D/Prefabs/Answer/Missing")),
                ("_backgroundButton", new SceneRef("UI2D/Prefabs/Answer")), ("_playAudioButton", new SceneRef("UI2D/Prefabs/Answer/Audio")),
                ("_hoverMark", new SceneRef("UI2D/Prefabs/Answer/Hover")), ("_speakOnGoing", new SceneRef("UI2D/Prefabs/Answer/Speaking")),
                ("_feedbackLine", new SceneRef("UI2D/Prefabs/Answer/Feedback"))),
            new("UI2D/Prefabs/Answer/Text", "TextMeshProUGUI"),
            new("UI2D/Prefabs/Answer/Single", "Toggle", ("graphic", new SceneRef("UI2D/Prefabs/Answer/Single/Check"))),
            new("UI2D/Prefabs/Answer/Single/Check", "Image"),
            new("UI2D/Prefabs/Answer/Multi", "Toggle", ("graphic", new SceneRef("UI2D/Prefabs/Answer/Multi/Check"))),
            new("UI2D/Prefabs/Answer/Multi/Check", "Image"),
            new("UI2D/Prefabs/Answer/Correct", "Image"),
            new("UI2D/Prefabs/Answer/Wrong", "Image"),
            new("UI2D/Prefabs/Answer/Missing", "Image"),
            new("UI2D/Prefabs/Answer/Audio", "Button"),
            new("UI2D/Prefabs/Answer/Hover", "Image"),
            new("UI2D/Prefabs/Answer/Speaking", null),
            new("UI2D/Prefabs/Answer/Feedback", "TextMeshProUGUI"),
            // The suggested space a workspace names (its auto-join space), which the session browser offers on
            // joining the workspace (closed until then); its close button asks first.
            new("UI2D/SessionBrowser", "SessionBrowser", ("_kioskModeLayout", new SceneRef("UI2D/KioskMode")), ("_kioskModeScript", new SceneRef("UI2D/KioskMode"))),
            new("UI2D/KioskMode", "KioskMode",
                ("_mainUI", new SceneRef("UI2D/KioskMode/Main")), ("_confirmClosePopup", new SceneRef("UI2D/KioskMode/ConfirmClose")),
                ("_txtHeader", new SceneRef("UI2D/KioskMode/Main/Header")), ("_txtSpaceName", new SceneRef("UI2D/KioskMode/Main/SpaceName")),
                ("_thumbnailLoader", new SceneRef("UI2D/KioskMode/Main/Loader")), ("_thumbnailHolder", new SceneRef("UI2D/KioskMode/Main/Thumbnail")),
                ("_thumbnailImage", new SceneRef("UI2D/KioskMode/Main/Thumbnail/Image")),
                ("_BtnGo", new SceneRef("UI2D/KioskMode/Main/Go")), ("_BtnClose", new SceneRef("UI2D/KioskMode/Main/Close")),
                ("_BtnPopupOK", new SceneRef("UI2D/KioskMode/ConfirmClose/Join")), ("_BtnPopupCancelKioskMode", new SceneRef("UI2D/KioskMode/ConfirmClose/Leave"))) { Active = false },
            new("UI2D/KioskMode/Main", null),
            new("UI2D/KioskMode/Main/Header", "TextMeshProUGUI"),
            new("UI2D/KioskMode/Main/SpaceName", "TextMeshProUGUI"),
            new("UI2D/KioskMode/Main/Loader", null),
            new("UI2D/KioskMode/Main/Thumbnail", null) { Active = false },
            new("UI2D/KioskMode/Main/Thumbnail/Image", "RawImage"),
            new("UI2D/KioskMode/Main/Go", "Button"),
            new("UI2D/KioskMode/Main/Go/Label", "TextMeshProUGUI", ("text", "Go")),
            new("UI2D/KioskMode/Main/Close", "Button"),
            new("UI2D/KioskMode/Main/Close/Label", "TextMeshProUGUI", ("text", "Close")),
            new("UI2D/KioskMode/ConfirmClose", null) { Active = false },
            new("UI2D/KioskMode/ConfirmClose/Text", "TextMeshProUGUI", ("text", "Leave the suggested space?")),
            new("UI2D/KioskMode/ConfirmClose/Join", "Button"),
            new("UI2D/KioskMode/ConfirmClose/Join/Label", "TextMeshProUGUI", ("text", "Join")),
            new("UI2D/KioskMode/ConfirmClose/Leave", "Button"),
            new("UI2D/KioskMode/ConfirmClose/Leave/Label", "TextMeshProUGUI", ("text", "Leave")),

            // The start: the scene manager, the platform setup and the setup script.
            new("CommonSceneManager", "CommonSceneManager"),
            new("PlatformSpecificSetup", "PlatformSpecificSetup",
                ("_platform", "Pc"), ("_initialPlatformSubState", "Unity"),
                ("InSessionMenu", new SceneRef("PlatformSpecificSetup/InSessionMenu")), ("ObjectsToKeepAfterLoad", Kept)),
            new("PlatformSpecificSetup/InSessionMenu", "PcInSessionMenuSetup"),
            new("Setup", "PcSetupScript"),
        }.Concat(SessionMenu.Objects).Concat(JsonEditorWindows()).Concat(ProcedureBuilder.Objects()).ToList();

        /// <summary>
        /// A const rather than a static readonly field. Objects above uses it in its initializer,
        /// and that initializer runs before any static field written below it, so only a
        /// compile-time constant is certain to have its value there. It is the root of the JSON
        /// editor's windows, their frames, the display prefabs and the colour picker.
        /// ProcedureEditor's _mainWindowPrefab, _topHierachyPrefab, _hierarchyWindowPrefab and
        /// _contentHierarchyWindowPrefab refs in the written list are built from it as well, so
        /// renaming a window here means changing those refs too.
        /// </summary>
        private const string JsonWindows = "UI2D/Prefabs/JsonWindows";

        /// <summary>
        /// The JSON editor's windows, which the procedure editor spawns in its window area: the main window (a frame for the
        /// procedure and for each editor mode, the report's last), the top hierarchy, the scene and the content hierarchies.
        /// Each frame lays out its rows from the display prefabs: objects and lists fold, simple values are a line with an
        /// input field, flags a toggle, choices a dropdown, colours and vectors a field per channel or axis, the procedure's
        /// languages a list with the Excel import and export of their texts (the later in the list wins for a type).
        /// </summary>
        private static IEnumerable<SceneObject> JsonEditorWindows()
        {
            // The path of the one object whose DisplayTypeListHolder lists the nine row prefabs,
            // each a child named after its kind. For example, displays + "/Bool" gives
            // UI2D/Prefabs/JsonWindows/Displays/Bool. Every frame that Frame builds below points
            // its _defaultPrefabs at this same path, so all four windows and all their frames
            // share one set of row prefabs.
            const string displays = JsonWindows + "/Displays";
            // The cast to object makes this tuple (string, object), the element type of
            // SceneObject's fields parameter, so row can be passed as a single field. Each
            // top-level row prefab's RectTransform gets it, making every row 600 by 20. The tuple
            // is a struct, so each use gets its own copy of the pair.
            var row = ("sizeDelta", (object)new UnityEngine.Vector2(600, 20));
            // A row's children hold below its label (the row's 20 units), from where the frame lays them out and shows those in view.
            var children = new (string, object)[] { ("sizeDelta", UnityEngine.Vector2.zero), ("anchoredPosition", new UnityEngine.Vector2(0, -10)) };
            // The display prefabs, in the order defined here. This is not the order of the
            // holder's Prefabs array: Color and Vector, eighth and ninth in that array, are added
            // only after this initializer. A reference is only a path string when it is built, so
            // the holder can name Color before Color's entries exist in the list. The children
            // array above is one instance handed to all four Children entries (Foldable, List,
            // Step and Languages). A params argument that is already an array is passed as it is,
            // so those four SceneObjects share it.
            var objects = new List<SceneObject>
            {
                new(displays, "DisplayTypeListHolder", ("Prefabs", new[] { new SceneRef(displays + "/Foldable"), new SceneRef(displays + "/List"),
                    new SceneRef(displays + "/Line"), new SceneRef(displays + "/Bool"), new SceneRef(displays + "/Enum"), new SceneRef(displays + "/Step"),
                    new SceneRef(displays + "/Languages"), new SceneRef(displays + "/Color"), new SceneRef(displays + "/Vector") })),
                new(displays + "/Foldable", "RectTransform", row),
                new(displays + "/Foldable", "DisplayFoldable", ("_label", new SceneRef(displays + "/Foldable/Label")), ("_childParent", new SceneRef(displays + "/Foldable/Children")),
                    ("_expandToggle", new SceneRef(displays + "/Foldable/Expand"))),
                new(displays + "/Foldable/Label", "TextMeshProUGUI"),
                new(displays + "/Foldable/Children", "RectTransform", children),
                new(displays + "/List", "RectTransform", row),
                new(displays + "/List", "DisplayFoldableList", ("_label", new SceneRef(displays + "/List/Label")), ("_childParent", new SceneRef(displays + "/List/Children")),
                    ("_expandToggle", new SceneRef(displays + "/List/Expand"))),
                new(displays + "/List/Label", "TextMeshProUGUI"),
                new(displays + "/List/Children", "RectTransform", children),
                new(displays + "/Line", "RectTransform", row),
                new(displays + "/Line", "DisplaySimpleLine", ("_label", new SceneRef(displays + "/Line/Label")), ("_valueInput", new SceneRef(displays + "/Line/Value")), ("_nullToggle", new SceneRef(displays + "/Line/Null")),
                    ("_readonlyDisplay", new SceneRef(displays + "/Line/ReadOnly"))),
                new(displays + "/Line/Null", "Toggle"),
                new(displays + "/Line/Label", "TextMeshProUGUI"),
                new(displays + "/Line/ReadOnly", "TextMeshProUGUI"),
                new(displays + "/Line/Value", "TMP_InputField", ("textComponent", new SceneRef(displays + "/Line/Value/Text"))),
                new(displays + "/Line/Value/Text", "TextMeshProUGUI"),
                new(displays + "/Bool", "RectTransform", row),
                new(displays + "/Bool", "DisplayBool", ("_label", new SceneRef(displays + "/Bool/Label")), ("_boolToggle", new SceneRef(displays + "/Bool/Value")), ("_nullToggle", new SceneRef(displays + "/Bool/Null"))),
                new(displays + "/Bool/Null", "Toggle"),
                new(displays + "/Bool/Label", "TextMeshProUGUI"),
                new(displays + "/Bool/Value", "Toggle"),
                new(displays + "/Enum", "RectTransform", row),
                new(displays + "/Enum", "DisplayEnum", ("_label", new SceneRef(displays + "/Enum/Label")), ("_dropdown", new SceneRef(displays + "/Enum/Value")),
                    ("_nullToggle", new SceneRef(displays + "/Enum/Null"))),
                new(displays + "/Enum/Value", "TMP_Dropdown"),
                new(displays + "/Enum/Null", "Toggle"),
                new(displays + "/Enum/Label", "TextMeshProUGUI"),
                // A step folds like an object, with its buttons: play from it, add a step before or after it, delete it.
                new(displays + "/Step", "RectTransform", row),
                new(displays + "/Step", "DisplayFoldableStep", ("_limitedToType", "Step"), ("_label", new SceneRef(displays + "/Step/Label")),
                    ("_childParent", new SceneRef(displays + "/Step/Children")), ("_icon", new SceneRef(displays + "/Step/Icon")),
                    ("_iconSuperscript", new SceneRef(displays + "/Step/Icon/Count")), ("_playFromStepButton", new SceneRef(displays + "/Step/Play")),
                    ("_addElementBeforeButton", new SceneRef(displays + "/Step/AddBefore")), ("_addElementAfterButton", new SceneRef(displays + "/Step/AddAfter")),
                    ("_deleteButton", new SceneRef(displays + "/Step/Delete")), ("_expandToggle", new SceneRef(displays + "/Step/Expand"))),
                new(displays + "/Step/Label", "TextMeshProUGUI"),
                new(displays + "/Step/Children", "RectTransform", children),
                new(displays + "/Step/Icon", "Image"),
                new(displays + "/Step/Icon/Count", "TextMeshProUGUI"),
                // The procedure's languages: a list whose add dropdown offers the languages a procedure can have (with their flags),
                // and whose buttons export the procedure's speech to an Excel file and import it back.
                new(displays + "/Languages", "RectTransform", row),
                new(displays + "/Languages", "DisplayLanguageList", ("_fieldPrefixes", new List<string> { "Procedure.Languages" }), ("_label", new SceneRef(displays + "/Languages/Label")),
                    ("_childParent", new SceneRef(displays + "/Languages/Children")), ("_expandToggle", new SceneRef(displays + "/Languages/Expand")),
                    ("_chooseNewElementDropdown", new SceneRef(displays + "/Languages/Add")), ("_importButton", new SceneRef(displays + "/Languages/Import")),
                    ("_exportButton", new SceneRef(displays + "/Languages/Export"))),
                new(displays + "/Languages/Label", "TextMeshProUGUI"),
                new(displays + "/Languages/Children", "RectTransform", children),
                new(displays + "/Languages/Add/Button", "Image"),
                new(displays + "/Languages/Add/Button", "Button"),
                new(displays + "/Languages/Add/Button/Label", "TextMeshProUGUI", ("text", "Add language")),
                new(displays + "/Languages/Add", "TMP_Dropdown", ("targetGraphic", new SceneRef(displays + "/Languages/Add/Button")),
                    ("placeholder", new SceneRef(displays + "/Languages/Add/Button/Label"))),
            };
            // A colour is a line with a field per channel (0 to 255) and a swatch that opens the colour picker (a hue wheel with
            // a brightness slider and the colour's hex code); a vector (a position, rotation or size) a line with a field per axis.
            objects.AddRange(new SceneObject[]
            {
                new(displays + "/Color", "RectTransform", row),
                new(displays + "/Color", "DisplayColor", ("_label", new SceneRef(displays + "/Color/Label")), ("_nullToggle", new SceneRef(displays + "/Color/Null")),
                    ("_valueR", new SceneRef(displays + "/Color/R")), ("_valueG", new SceneRef(displays + "/Color/G")), ("_valueB", new SceneRef(displays + "/Color/B")),
                    ("_valueA", new SceneRef(displays + "/Color/A")), ("_colorPicker", new SceneRef(displays + "/Color/Picker"))),
                new(displays + "/Color/Null", "Toggle"),
                new(displays + "/Color/Label", "TextMeshProUGUI"),
                new(displays + "/Color/Picker", "DisplayColorPicker", ("_colorPreviewButton", new SceneRef(displays + "/Color/Picker/Preview")),
                    ("_colorPreviewImage", new SceneRef(displays + "/Color/Picker/Preview")), ("_colorPickerPrefab", new SceneRef(JsonWindows + "/ColorPicker")), ("OnColorSelected", new SceneAsset())),
                new(displays + "/Color/Picker/Preview", "Image"),
                new(displays + "/Color/Picker/Preview", "Button"),
                new(JsonWindows + "/ColorPicker/Window", "RectTransform", ("sizeDelta", new UnityEngine.Vector2(300, 360))),
                new(JsonWindows + "/ColorPicker/Window", "AvatarColorPicker", ("_parentObject", new SceneRef(JsonWindows + "/ColorPicker/Window")),
                    ("_arrowObject", new SceneRef(JsonWindows + "/ColorPicker/Window/Arrow")), ("_colorWheel", new SceneRef(JsonWindows + "/ColorPicker/Window/Wheel")),
                    ("_dragHandle", new SceneRef(JsonWindows + "/ColorPicker/Window/Wheel/Handle")), ("_dragHandleImage", new SceneRef(JsonWindows + "/ColorPicker/Window/Wheel/Handle")),
                    ("_valueSlider", new SceneRef(JsonWindows + "/ColorPicker/Window/Brightness")), ("_valueSliderBackground", new SceneRef(JsonWindows + "/ColorPicker/Window/Brightness/Background")),
                    ("_valueSliderHandle", new SceneRef(JsonWindows + "/ColorPicker/Window/Brightness/Handle"))),
                new(JsonWindows + "/ColorPicker/Window/Arrow", "RectTransform"),
                new(JsonWindows + "/ColorPicker/Window/Wheel", "RectTransform", ("sizeDelta", new UnityEngine.Vector2(240, 240))),
                new(JsonWindows + "/ColorPicker/Window/Wheel", "Image"),
                new(JsonWindows + "/ColorPicker/Window/Wheel/Handle", "Image"),
                new(JsonWindows + "/ColorPicker/Window/Brightness", "RectTransform", ("sizeDelta", new UnityEngine.Vector2(20, 240))),
                new(JsonWindows + "/ColorPicker/Window/Brightness", "Slider"),
                new(JsonWindows + "/ColorPicker/Window/Brightness/Background", "Image"),
                new(JsonWindows + "/ColorPicker/Window/Brightness/Handle", "Image"),
                new(JsonWindows + "/ColorPicker/Window/Hex", "TMP_InputField", ("textComponent", new SceneRef(JsonWindows + "/ColorPicker/Window/Hex/Text"))),
                new(JsonWindows + "/ColorPicker/Window/Hex/Text", "TextMeshProUGUI"),
                new(displays + "/Vector", "RectTransform", row),
                new(displays + "/Vector", "DisplayVector", ("_label", new SceneRef(displays + "/Vector/Label")), ("_nullToggle", new SceneRef(displays + "/Vector/Null")),
                    ("_valueX", new SceneRef(displays + "/Vector/X")), ("_valueY", new SceneRef(displays + "/Vector/Y")), ("_valueZ", new SceneRef(displays + "/Vector/Z")),
                    ("_valueW", new SceneRef(displays + "/Vector/W"))),
                new(displays + "/Vector/Null", "Toggle"),
                new(displays + "/Vector/Label", "TextMeshProUGUI"),
            });
            // Each of the eight channel and axis names becomes an input field plus its text child,
            // sixteen entries in all. These are the paths that DisplayColor's _valueR to _valueA
            // and DisplayVector's _valueX to _valueW name above. Adding a channel means adding its
            // name here and a matching ref in the display's entry; otherwise the ref names a path
            // that no entry has.
            foreach (var field in new[] { "Color/R", "Color/G", "Color/B", "Color/A", "Vector/X", "Vector/Y", "Vector/Z", "Vector/W" })
            {
                // For "Color/R" this gives UI2D/Prefabs/JsonWindows/Displays/Color/R as a
                // TMP_InputField whose textComponent points at .../Color/R/Text, the entry added
                // on the next line. Unlike the procedure builder's input fields, these set
                // textComponent.
                objects.Add(new(displays + "/" + field, "TMP_InputField", ("textComponent", new SceneRef(displays + "/" + field + "/Text"))));
                // The text child sets no fields; the input field above reaches it only through
                // this exact path, so both lines must build the path the same way.
                objects.Add(new(displays + "/" + field + "/Text", "TextMeshProUGUI"));
            }
            // Objects, lists and steps fold by their expand toggle.
            objects.AddRange(new[] { "Foldable", "List", "Step", "Languages" }.Select(kind => new SceneObject(displays + "/" + kind + "/Expand", "Toggle")));
            // Six button paths, each paired with its label text and deconstructed in the loop
            // header, giving twelve entries: a Button and a Label per pair. The four Step paths
            // are the targets of DisplayFoldableStep's _playFromStepButton,
            // _addElementBeforeButton, _addElementAfterButton and _deleteButton. The two Languages
            // paths are the targets of DisplayLanguageList's _importButton and _exportButton.
            foreach (var (button, label) in new[] { ("Step/Play", "Play from here"), ("Step/AddBefore", "Add step before"), ("Step/AddAfter", "Add step after"), ("Step/Delete", "Delete"),
                ("Languages/Import", "Import Excel"), ("Languages/Export", "Export Excel") })
            {
                // For ("Step/Play", "Play from here") the button entry is
                // UI2D/Prefabs/JsonWindows/Displays/Step/Play.
                objects.Add(new(displays + "/" + button, "Button"));
                // The label is the button's child by path, here .../Displays/Step/Play/Label with
                // the text Play from here.
                objects.Add(new(displays + "/" + button + "/Label", "TextMeshProUGUI", ("text", label)));
            }
            // Builds a window's script entry at JsonWindows/name. Four standard fields come first:
            // its ID, an empty _maximizedElements, a _titleText ref to name/Title, and
            // ExpandVertically set to true. The extra fields follow in the order passed. For
            // Window("Main", "MainJsonWindow", "MAIN", frames) the entry sits at
            // UI2D/Prefabs/JsonWindows/Main with five fields. Concat followed by ToArray gives
            // each window its own array. The Title text that _titleText names is added by the loop
            // near the end of this method.
            SceneObject Window(string name, string script, string id, params (string Field, object Value)[] fields) =>
                new(JsonWindows + "/" + name, script, new (string, object)[] { ("WindowID", id), ("_maximizedElements", new SceneRef[0]),
                    ("_titleText", new SceneRef(JsonWindows + "/" + name + "/Title")), ("ExpandVertically", true) }.Concat(fields).ToArray());
            // An iterator: nothing in it runs until AddRange enumerates it, and AddRange then
            // takes all six entries together and in this order. The frame's RectTransform is
            // yielded before its JsonWindowFrame on the same path. window names the parent window;
            // frame is both the child's name and its FrameID; mode becomes WindowMode.
            IEnumerable<SceneObject> Frame(string window, string frame, string mode)
            {
                // For Frame("Main", "Steps", "Steps") the path is
                // UI2D/Prefabs/JsonWindows/Main/Steps. For Frame("Hierarchy", "Frame", "None") it
                // is .../Hierarchy/Frame, the path that JsonEditWindow's _windowFrame names.
                var path = JsonWindows + "/" + window + "/" + frame;
                // The frame and its scroll view fill the window.
                var fill = new (string, object)[] { ("anchorMin", UnityEngine.Vector2.zero), ("anchorMax", UnityEngine.Vector2.one), ("sizeDelta", UnityEngine.Vector2.zero) };
                // fill is passed as the fields array of both this entry and the Scroll entry
                // below. Handed to params as an array, it is the same instance in both.
                yield return new(path, "RectTransform", fill);
                // The scroll view, which the frame script takes as _scrollWindowRect. It stretches
                // over the frame the same way the frame stretches over its window.
                yield return new(path + "/Scroll", "RectTransform", fill);
                // Content sets no layout fields of its own; it is the _contentParent that the
                // frame lays its rows into.
                yield return new(path + "/Scroll/Content", "RectTransform");
                // The vertical scrollbar, the frame's _verticalScroller; no fields are set on it
                // here.
                yield return new(path + "/Scrollbar", "Scrollbar");
                // Pool is the frame's _poolParent. By path it is a sibling of Scroll and not
                // inside Scroll/Content.
                yield return new(path + "/Pool", "RectTransform");
                // FrameID is the frame's child name and WindowMode is the mode string. The two are
                // equal for the main window's frames (Steps and Steps) but differ for the others
                // (Top and None; Frame and None or ContentEditHierarchy). _frameParent points back
                // at the frame's own path. _defaultPrefabs points at the shared displays holder,
                // so all frames draw rows from the same prefabs.
                yield return new(path, "JsonWindowFrame", ("FrameID", frame), ("WindowMode", mode), ("_contentParent", new SceneRef(path + "/Scroll/Content")),
                    ("_frameParent", new SceneRef(path)), ("_verticalScroller", new SceneRef(path + "/Scrollbar")), ("_scrollWindowRect", new SceneRef(path + "/Scroll")),
                    ("_defaultPrefabs", new SceneRef(displays)), ("_poolParent", new SceneRef(path + "/Pool")));
            }
            // The main window's five modes, in the order that both its _frames array and its
            // frames are built. Each name does three jobs: it is the frame's child name, its
            // FrameID and its WindowMode, so renaming one renames all three.
            string[] modes = { "ContentList", "Steps", "Events", "Misc", "Report" };
            // _frames gets one ref per mode, from UI2D/Prefabs/JsonWindows/Main/ContentList
            // through .../Main/Report. ToArray runs the Select now, so the field holds five fixed
            // refs.
            objects.Add(Window("Main", "MainJsonWindow", "MAIN", ("_frames", modes.Select(m => new SceneRef(JsonWindows + "/Main/" + m)).ToArray())));
            // SelectMany runs Frame once per mode, adding 5 × 6 = 30 entries after the window's
            // own entry.
            objects.AddRange(modes.SelectMany(m => Frame("Main", m, m)));
            // The top hierarchy window has a single frame, Top, which is the only ref in its
            // _frames array.
            objects.Add(Window("TopHierarchy", "TopHierarchyWindow", "TOPHIERARCHY", ("_frames", new[] { new SceneRef(JsonWindows + "/TopHierarchy/Top") })));
            // Its frame has the child name and FrameID Top, and the mode None.
            objects.AddRange(Frame("TopHierarchy", "Top", "None"));
            // Both windows use JsonEditWindow and differ only in name, ID and frame mode:
            // Hierarchy runs in None and ContentHierarchy in ContentEditHierarchy.
            foreach (var (name, id, mode) in new[] { ("Hierarchy", "HIERARCHY", "None"), ("ContentHierarchy", "CONTENTHIERARCHY", "ContentEditHierarchy") })
            {
                // These windows name their single frame through _windowFrame, always their child
                // Frame, instead of a _frames array.
                objects.Add(Window(name, "JsonEditWindow", id, ("_windowFrame", new SceneRef(JsonWindows + "/" + name + "/Frame"))));
                // Adds that frame's six entries under name/Frame, e.g. .../ContentHierarchy/Frame
                // with WindowMode ContentEditHierarchy.
                objects.AddRange(Frame(name, "Frame", mode));
            }
            // Each of the four windows gets a RectTransform and the Title text that Window's
            // _titleText names. Here the RectTransform comes after the window's script entry,
            // whereas a frame's RectTransform comes before its script.
            foreach (var name in new[] { "Main", "TopHierarchy", "Hierarchy", "ContentHierarchy" })
            {
                // The window's own RectTransform, with no size set.
                objects.Add(new(JsonWindows + "/" + name, "RectTransform"));
                // The title text at name/Title, e.g. UI2D/Prefabs/JsonWindows/Main/Title, with no
                // text set.
                objects.Add(new(JsonWindows + "/" + name + "/Title", "TextMeshProUGUI"));
            }
            // Returns the list through IEnumerable. It is fully built before the return, so
            // enumerating it runs none of the builders again.
            return objects;
        }
    }

    /// <summary>
    /// The user menu's procedure builder menu (closed): its first page chooses a new procedure or an existing one; the new
    /// procedure's page takes its name, folder, space and name of the space, and in its advanced section a template (a
    /// procedure of the workspace, or a local file); the open page picks a space with a procedure and the folder to edit it in.
    /// </summary>
    public static class ProcedureBuilder
    {
        /// <summary>
        /// Private, so outside this class the menu's objects are reached only through refs spelled
        /// in full. UserMenu's _procedureBuilderMenu ref in StartScene names this same path, so
        /// both must change together.
        /// </summary>
        private const string Menu = "UI2D/SessionBrowser/UserMenu/ProcedureBuilderMenu";

        /// <summary>
        /// Builds a new list with new SceneObject instances on every call; StartScene.Objects calls
        /// it once. Each page controller's fields start with the shared advanced-section fields
        /// from Advanced, followed by that page's own fields.
        /// </summary>
        public static IEnumerable<SceneObject> Objects()
        {
            // The written entries: the menu and its backdrop, the selection page, the two page
            // controllers, and the few objects with one-off settings. The loops below add the many
            // objects that differ only by path: buttons with labels, input fields, dropdowns with
            // captions, toggles, and each page's size and advanced parts.
            var objects = new List<SceneObject>
            {
                new(Menu, "ProcedureBuilderMenu", ("_selectionMenu", new SceneRef(Menu + "/Selection")), ("_newProcedureMenuController", new SceneRef(Menu + "/New")),
                    ("_openProcedureMenuController", new SceneRef(Menu + "/Open")), ("_closePanel", new SceneRef(Menu + "/Backdrop"))) { Active = false },
                new(Menu + "/Backdrop", "EventTrigger"),
                new(Menu + "/Selection", "ProcedureMenuSelectionMenu", ("_newProcedureButton", new SceneRef(Menu + "/Selection/New")),
                    ("_openProcedureButton", new SceneRef(Menu + "/Selection/Open")), ("_closeButton", new SceneRef(Menu + "/Selection/Close"))),
                new(Menu + "/New", "NewProcedureMenuController", Advanced("New").Concat(new (string, object)[]
                {
                    ("_closeButton", new SceneRef(Menu + "/New/Close")), ("_createProcedureButton", new SceneRef(Menu + "/New/Create")),
                    ("_procedureNameInput", new SceneRef(Menu + "/New/Name")), ("_setLocalPathInput", new SceneRef(Menu + "/New/Folder")),
                    ("_setLocalPathFileBrowserButton", new SceneRef(Menu + "/New/Browse")), ("_resetLocalPathButton", new SceneRef(Menu + "/New/ResetFolder")),
                    ("_spaceNameInput", new SceneRef(Menu + "/New/SpaceName")), ("_setEnvironmentDropdown", new SceneRef(Menu + "/New/Space")),
                    ("_physicalSpaceOptions", new SceneRef(Menu + "/New/Physical")), ("_qrCodeNoneToggle", new SceneRef(Menu + "/New/Physical/NoQr")),
                    ("_qrCodeWallMountedToggle", new SceneRef(Menu + "/New/Physical/WallQr")), ("_qrCodeFloorMountedToggle", new SceneRef(Menu + "/New/Physical/FloorQr")),
                    ("_useTemplateCheckbox", new SceneRef(Menu + "/New/Advanced/UseTemplate")), ("_backendCanvasGroup", new SceneRef(Menu + "/New/Advanced/Workspace")),
                    ("_localCanvasGroup", new SceneRef(Menu + "/New/Advanced/Local")), ("_fromBackendRadioButton", new SceneRef(Menu + "/New/Advanced/Workspace/Pick")),
                    ("_fromBackendDropdown", new SceneRef(Menu + "/New/Advanced/Workspace/Procedure")), ("_fromLocalRadioButton", new SceneRef(Menu + "/New/Advanced/Local/Pick")),
                    ("_fromLocalInput", new SceneRef(Menu + "/New/Advanced/Local/File")), ("_fromLocalInputFileBrowserButton", new SceneRef(Menu + "/New/Advanced/Local/Browse")),
                }).ToArray()),
                new(Menu + "/New/Physical", "RectTransform", ("sizeDelta", new UnityEngine.Vector2(600, 100))),
                new(Menu + "/New/Advanced/Workspace", "CanvasGroup"),
                new(Menu + "/New/Advanced/Local", "CanvasGroup"),
                new(Menu + "/Open", "OpenProcedureMenuController", Advanced("Open").Concat(new (string, object)[]
                {
                    ("_selectRoomDropdown", new SceneRef(Menu + "/Open/Space")), ("_setLocalPathInput", new SceneRef(Menu + "/Open/Folder")),
                    ("_setLocalPathFileBrowserButton", new SceneRef(Menu + "/Open/Browse")), ("_overwriteLocalCopyCheckbox", new SceneRef(Menu + "/Open/Advanced/Overwrite")),
                    ("_closeButton", new SceneRef(Menu + "/Open/Close")), ("_openProcedureButton", new SceneRef(Menu + "/Open/OpenProcedure")),
                    ("_resetLocalPathButton", new SceneRef(Menu + "/Open/ResetFolder")), ("_loadingSpacesSpinner", new SceneRef(Menu + "/Open/Loading")),
                    ("_noProceduresLabel", new SceneRef(Menu + "/Open/NoProcedures")),
                }).ToArray()),
                new(Menu + "/Open/Folder", "SynergyTooltipTrigger"),
                new(Menu + "/Open/Loading", null),
                new(Menu + "/Open/NoProcedures", "TextMeshProUGUI", ("text", "No spaces with procedures")),
            };
            // Fourteen button paths with their label text, one Button and one Label entry each,
            // for twenty-eight entries. The two AdvancedButton pairs also provide the label that
            // Advanced's _advancedSectionButtonText names, for example
            // .../New/AdvancedButton/Label with the text Advanced.
            foreach (var (path, label) in new[] { ("Selection/New", "New procedure"), ("Selection/Open", "Open procedure"), ("Selection/Close", "Close"),
                ("New/Close", "Back"), ("New/Create", "Create"), ("New/Browse", "Browse"), ("New/ResetFolder", "Reset folder"), ("New/Advanced/Local/Browse", "Browse"),
                ("Open/Close", "Back"), ("Open/OpenProcedure", "Open"), ("Open/Browse", "Browse"), ("Open/ResetFolder", "Reset folder"),
                ("New/AdvancedButton", "Advanced"), ("Open/AdvancedButton", "Advanced") })
            {
                // For ("New/Create", "Create") the button is
                // UI2D/SessionBrowser/UserMenu/ProcedureBuilderMenu/New/Create, the target of
                // _createProcedureButton.
                objects.Add(new(Menu + "/" + path, "Button"));
                // The label is the button's child, here .../New/Create/Label with the text Create.
                objects.Add(new(Menu + "/" + path + "/Label", "TextMeshProUGUI", ("text", label)));
            }
            // Five input fields, each the target of one page ref. For example, New/Name is
            // _procedureNameInput and Open/Folder is the open page's _setLocalPathInput.
            foreach (var path in new[] { "New/Name", "New/Folder", "New/SpaceName", "New/Advanced/Local/File", "Open/Folder" })
            {
                // No fields are set, not even the textComponent that the JSON editor's fields set.
                // Open/Folder also gets a SynergyTooltipTrigger from the written list, so that
                // path has two entries.
                objects.Add(new(Menu + "/" + path, "TMP_InputField"));
            }
            // Three dropdowns: the new page's space and template procedure use TMP_Dropdown, and
            // the open page's space list uses UpdatableDropdown.
            foreach (var (path, script) in new[] { ("New/Space", "TMP_Dropdown"), ("New/Advanced/Workspace/Procedure", "TMP_Dropdown"), ("Open/Space", "UpdatableDropdown") })
            {
                // Each dropdown sets m_CaptionText to its Label child, which the next line adds.
                // For Open/Space the caption is .../Open/Space/Label.
                objects.Add(new(Menu + "/" + path, script, ("m_CaptionText", new SceneRef(Menu + "/" + path + "/Label"))));
                // The caption text sets no text of its own.
                objects.Add(new(Menu + "/" + path + "/Label", "TextMeshProUGUI"));
            }
            // Seven toggles: the three QR code choices of a physical space, the template checkbox
            // and its two source picks, and the open page's overwrite checkbox. Each path is the
            // target of one ref in the page controllers above, e.g. New/Physical/WallQr for
            // _qrCodeWallMountedToggle.
            foreach (var path in new[] { "New/Physical/NoQr", "New/Physical/WallQr", "New/Physical/FloorQr", "New/Advanced/UseTemplate", "New/Advanced/Workspace/Pick",
                "New/Advanced/Local/Pick", "Open/Advanced/Overwrite" })
            {
                // No field is set, so no toggle's starting state comes from this data.
                objects.Add(new(Menu + "/" + path, "Toggle"));
            }
            // Both pages get the same size and advanced parts, matching the paths that
            // Advanced(page) builds for that page.
            foreach (var page in new[] { "New", "Open" })
            {
                // The page is 600 by 600. This path is also the _menuPanel that Advanced points
                // at.
                objects.Add(new(Menu + "/" + page, "RectTransform", ("sizeDelta", new UnityEngine.Vector2(600, 600))));
                // The advanced section starts folded: it is inactive and has no script of its own.
                // Everything under it by path, such as New/Advanced/UseTemplate or
                // Open/Advanced/Overwrite, sits below this inactive object.
                objects.Add(new(Menu + "/" + page + "/Advanced", null) { Active = false });
                // The collapsed icon is active and the expanded icon on the next line is inactive,
                // the pair that matches the folded section above. Changing the section's starting
                // state means flipping all three flags together.
                objects.Add(new(Menu + "/" + page + "/AdvancedButton/Collapsed", null));
                // The expanded icon, inactive at the start.
                objects.Add(new(Menu + "/" + page + "/AdvancedButton/Expanded", null) { Active = false });
            }
            // Returns the filled list; none of its entries is shared with an earlier call.
            return objects;
        }

        /// <summary>A page's advanced section, folded under its button.</summary>
        private static (string, object)[] Advanced(string page) => new (string, object)[]
        {
            ("_menuPanel", new SceneRef(Menu + "/" + page)), ("_advancedSectionButton", new SceneRef(Menu + "/" + page + "/AdvancedButton")),
            ("_advancedButtonCollapsedIcon", new SceneRef(Menu + "/" + page + "/AdvancedButton/Collapsed")),
            ("_advancedButtonExpandedIcon", new SceneRef(Menu + "/" + page + "/AdvancedButton/Expanded")),
            ("_advancedSectionButtonText", new SceneRef(Menu + "/" + page + "/AdvancedButton/Label")), ("_advancedSectionObject", new SceneRef(Menu + "/" + page + "/Advanced")),
        };
    }

    /// <summary>A game object of the scene (its path) with one script and the fields the scene sets on it.</summary>
    public sealed class SceneObject
    {
        /// <summary>
        /// Stores its arguments as given, with no checks. A null script is kept as null, and a call
        /// with no fields gets an empty array from params rather than null.
        /// </summary>
        public SceneObject(string path, string script, params (string Field, object Value)[] fields)
        {
            // Object names from the root down, joined with '/', e.g. UI2D/LoginPanel/Fields/Email;
            // SceneRef and SceneCall name objects by the same strings.
            Path = path;
            // A class name, either a component type such as Button or RectTransform or an app
            // script, or null for an object that only has to exist.
            Script = script;
            // The array is kept, not copied, so entries built from one array share it. All four
            // Children entries in JsonEditorWindows share children, and each frame shares fill
            // with its Scroll entry.
            Fields = fields;
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public string Path { get; }
        /// <summary>
        /// Set only by the constructor; null where the entry describes a bare object.
        /// </summary>
        public string Script { get; }
        /// <summary>
        /// Pairs in the order written, except that Window puts its standard fields before the extra
        /// ones. The names Field and Value exist only for reading.
        /// </summary>
        public (string Field, object Value)[] Fields { get; }
        /// <summary>
        /// Init-only with a default of true, so it can be set only by an object initializer at
        /// creation, as { Active = false } does. The flag belongs to the entry, so two entries for
        /// one path can carry different values: the ExistingSpaceEntry Occluder has one inactive
        /// entry and two active ones.
        /// </summary>
        public bool Active { get; init; } = true;
    }

    /// <summary>A field's reference to another object of the scene (the object, or its script of the field's type).</summary>
    public sealed record SceneRef(string Path);

    /// <summary>A listener the scene adds to an event field (a button's onClick): a method of a script on an object, taking the event's arguments or none.</summary>
    public sealed record SceneCall(string Path, string Script, string Method);

    /// <summary>An asset a field refers to (a ScriptableObject of the field's type) or a serializable value it holds, with the values of its fields.</summary>
    public sealed class SceneAsset
    {
        /// <summary>
        /// Fields may be empty. DisplayColorPicker's OnColorSelected gets new SceneAsset(), and so
        /// an empty array.
        /// </summary>
        public SceneAsset(params (string Field, object Value)[] fields)
        {
            // Kept as passed, not copied, as SceneObject does.
            Fields = fields;
        }

        /// <summary>
        /// The values are of the same kinds as SceneObject's. AvatarItems fills one with five
        /// strings and a bool, and an array of SceneAssets can itself be a field value, as
        /// _menuCategories shows.
        /// </summary>
        public (string Field, object Value)[] Fields { get; }
    }
}
