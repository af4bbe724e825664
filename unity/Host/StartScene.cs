using System.Collections.Generic;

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
        public const string ReceptionScene = "Assets/Scenes/AddressableRooms/Reception/Reception.unity";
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

        /// <summary>The objects kept when the start scene is unloaded (PlatformSpecificSetup.ObjectsToKeepAfterLoad).</summary>
        private static readonly SceneRef[] Kept = { new("Setup"), new("Keyboard"), new("Managers"), new("UI2D"), new("Rig") };

        public static readonly IReadOnlyList<SceneObject> Objects = new List<SceneObject>
        {
            // Unity activates the whole scene before the first Awake; the host activates it root by root,
            // in this order, so the objects the setup script looks up are active when it runs.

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
            new("Managers/FunctionManager", "FunctionManager"),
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
            new("Managers/SpacePreviewInfoFetcher", "SpacePreviewInfoFetcher"),
            new("Managers/MeetingsManager", "MeetingsManager"),
            new("Managers/AudioManager", "AudioManagerBase"),
            new("Managers/RTGApp", "RTGApp"),
            new("Managers/RTGApp/FocusCamera", "RTFocusCamera"),

            // The user's rig: the feet the keys walk and teleports move, the head camera on them,
            // and the XR managers that find the rig (on desktops the camera is the head).
            new("Rig", "CoreMovementController", ("_headTransform", new SceneRef("Rig/Head"))),
            new("Rig/Head", "Camera", ("tag", "MainCamera")),
            new("Managers/XRDeviceManager", "BaseXRDeviceManager", ("_cameraRigHead", new SceneRef("Rig/Head"))),
            new("Managers/TeleportManager", "TeleportManager", ("_movementController", new SceneRef("Rig"))),
            new("Managers/ToolManager", "ToolManager"),
            new("Managers/PhotoBooth", "ModelPhotoBoothController"),

            // The desktop UI; the platform-specific lookups find their scripts under a "2D" name.
            new("UI2D", "Canvas"),
            new("UI2D/EventSystem", "EventSystem"),
            new("UI2D/ProcedureEditor", "ProcedureEditor", ("_contentPhotoBooth", new SceneRef("Managers/PhotoBooth")), ("_dock", new SceneRef("UI2D/ProcedureEditor/Dock"))),
            new("UI2D/ProcedureEditor", "JsonEditorManager", ("_windowParent", new SceneRef("UI2D/ProcedureEditor/Windows"))),
            new("UI2D/ProcedureEditor", "ProcedureModelImport"),
            new("UI2D/ProcedureEditor", "ProcedureEditViewSync"),
            new("UI2D/ProcedureEditor/Windows", "RectTransform"),
            // The editor's dock (closed until a procedure is edited) and the window bar whose height places the windows.
            new("UI2D/ProcedureEditor/Dock", "ProcedureEditDock", ("_windowBar", new SceneRef("UI2D/ProcedureEditor/Dock/WindowBar")),
                ("_procedureNameText", new SceneRef("UI2D/ProcedureEditor/Dock/Title/Name/Text"))) { Active = false },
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
                ("_faceMenu", new SceneRef("UI2D/AvatarConfigurator/Menu/Face")), ("_hairMenu", new SceneRef("UI2D/AvatarConfigurator/Menu/Hair")),
                ("_clothesMenu", new SceneRef("UI2D/AvatarConfigurator/Menu/Clothes")), ("_accesoriesMenu", new SceneRef("UI2D/AvatarConfigurator/Menu/Accessories")),
                ("_faceButton", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Face")), ("_hairButton", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Hair")),
                ("_clothesButton", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Clothes")), ("_accessoriesButton", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Accessories")),
                ("_avatarDisplayName", new SceneRef("UI2D/AvatarConfigurator/Menu/DisplayName")), ("_saveButton", new SceneRef("UI2D/AvatarConfigurator/Menu/Save")),
                ("_closeButton", new SceneRef("UI2D/AvatarConfigurator/Menu/CloseMenu")), ("_closeCrossButton", new SceneRef("UI2D/AvatarConfigurator/Menu/Close")),
                ("_avatarDragHandler", new SceneRef("UI2D/AvatarConfigurator/Menu/Preview")), ("_avatarScroller", new SceneRef("UI2D/AvatarConfigurator/Menu/Scroller"))),
            new("UI2D/AvatarConfigurator/Background", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Menu", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Menu/Face", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Menu/Face", "AvatarConfiguratorSubMenu", ("_menuType", "Face"),
                ("_canvasGroup", new SceneRef("UI2D/AvatarConfigurator/Menu/Face")), ("_contentParent", new SceneRef("UI2D/AvatarConfigurator/Menu/Face")),
                ("_menuCategories", new SceneRef[0])),
            new("UI2D/AvatarConfigurator/Menu/Hair", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Menu/Hair", "AvatarConfiguratorSubMenu", ("_menuType", "Hair"),
                ("_canvasGroup", new SceneRef("UI2D/AvatarConfigurator/Menu/Hair")), ("_contentParent", new SceneRef("UI2D/AvatarConfigurator/Menu/Hair")),
                ("_menuCategories", new SceneRef[0])),
            new("UI2D/AvatarConfigurator/Menu/Clothes", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Menu/Clothes", "AvatarConfiguratorSubMenu", ("_menuType", "Clothes"),
                ("_canvasGroup", new SceneRef("UI2D/AvatarConfigurator/Menu/Clothes")), ("_contentParent", new SceneRef("UI2D/AvatarConfigurator/Menu/Clothes")),
                ("_menuCategories", new SceneRef[0])),
            new("UI2D/AvatarConfigurator/Menu/Accessories", "CanvasGroup"),
            new("UI2D/AvatarConfigurator/Menu/Accessories", "AvatarConfiguratorSubMenu", ("_menuType", "Accessories"),
                ("_canvasGroup", new SceneRef("UI2D/AvatarConfigurator/Menu/Accessories")), ("_contentParent", new SceneRef("UI2D/AvatarConfigurator/Menu/Accessories")),
                ("_menuCategories", new SceneRef[0])),
            new("UI2D/AvatarConfigurator/Menu/Side/Face", "Button"),
            new("UI2D/AvatarConfigurator/Menu/Side/Face", "Image"),
            new("UI2D/AvatarConfigurator/Menu/Side/Face", "AvatarSideMenuButton", ("_button", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Face")),
                ("_image", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Face")), ("_backgroundImage", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Face/Background"))),
            new("UI2D/AvatarConfigurator/Menu/Side/Face/Background", null),
            new("UI2D/AvatarConfigurator/Menu/Side/Hair", "Button"),
            new("UI2D/AvatarConfigurator/Menu/Side/Hair", "Image"),
            new("UI2D/AvatarConfigurator/Menu/Side/Hair", "AvatarSideMenuButton", ("_button", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Hair")),
                ("_image", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Hair")), ("_backgroundImage", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Hair/Background"))),
            new("UI2D/AvatarConfigurator/Menu/Side/Hair/Background", null),
            new("UI2D/AvatarConfigurator/Menu/Side/Clothes", "Button"),
            new("UI2D/AvatarConfigurator/Menu/Side/Clothes", "Image"),
            new("UI2D/AvatarConfigurator/Menu/Side/Clothes", "AvatarSideMenuButton", ("_button", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Clothes")),
                ("_image", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Clothes")), ("_backgroundImage", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Clothes/Background"))),
            new("UI2D/AvatarConfigurator/Menu/Side/Clothes/Background", null),
            new("UI2D/AvatarConfigurator/Menu/Side/Accessories", "Button"),
            new("UI2D/AvatarConfigurator/Menu/Side/Accessories", "Image"),
            new("UI2D/AvatarConfigurator/Menu/Side/Accessories", "AvatarSideMenuButton", ("_button", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Accessories")),
                ("_image", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Accessories")), ("_backgroundImage", new SceneRef("UI2D/AvatarConfigurator/Menu/Side/Accessories/Background"))),
            new("UI2D/AvatarConfigurator/Menu/Side/Accessories/Background", null),
            new("UI2D/AvatarConfigurator/Menu/DisplayName", "TMP_InputField"),
            new("UI2D/AvatarConfigurator/Menu/Save", "Button"),
            new("UI2D/AvatarConfigurator/Menu/Save/Label", "TextMeshProUGUI", ("text", "Save")),
            new("UI2D/AvatarConfigurator/Menu/CloseMenu", "Button"),
            new("UI2D/AvatarConfigurator/Menu/CloseMenu/Label", "TextMeshProUGUI", ("text", "Close")),
            new("UI2D/AvatarConfigurator/Menu/Close", "Button"),
            new("UI2D/AvatarConfigurator/Menu/Preview", "DragSensor"),
            new("UI2D/AvatarConfigurator/Menu/Scroller", "AvatarScroller", ("_linearDrive", new SceneRef[0])),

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
                ("_ignoreCloseButton", new SceneRef("UI2D/PinPrompt/ClosePopup/Ignore"))),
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
            new("UI2D/PinPrompt/Pin", "Animation"),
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

            // The start: the scene manager, the platform setup and the setup script.
            new("CommonSceneManager", "CommonSceneManager"),
            new("PlatformSpecificSetup", "PlatformSpecificSetup",
                ("_platform", "Pc"), ("_initialPlatformSubState", "Unity"),
                ("InSessionMenu", new SceneRef("PlatformSpecificSetup/InSessionMenu")), ("ObjectsToKeepAfterLoad", Kept)),
            new("PlatformSpecificSetup/InSessionMenu", "PcInSessionMenuSetup"),
            new("Setup", "PcSetupScript"),
        };
    }

    /// <summary>A game object of the scene (its path) with one script and the fields the scene sets on it.</summary>
    public sealed class SceneObject
    {
        public SceneObject(string path, string script, params (string Field, object Value)[] fields)
        {
            Path = path;
            Script = script;
            Fields = fields;
        }

        public string Path { get; }
        public string Script { get; }
        public (string Field, object Value)[] Fields { get; }
        public bool Active { get; init; } = true;
    }

    /// <summary>A field's reference to another object of the scene (the object, or its script of the field's type).</summary>
    public sealed record SceneRef(string Path);

    /// <summary>A listener the scene adds to an event field (a button's onClick): a method without parameters of a script on an object.</summary>
    public sealed record SceneCall(string Path, string Script, string Method);

    /// <summary>An asset a field refers to (a ScriptableObject of the field's type), with the values of its fields.</summary>
    public sealed class SceneAsset
    {
        public SceneAsset(params (string Field, object Value)[] fields)
        {
            Fields = fields;
        }

        public (string Field, object Value)[] Fields { get; }
    }
}
