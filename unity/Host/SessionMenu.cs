/*
 * Builds, as plain data, a flat sequence of scene object descriptions for the in-session wrist
 * menu and for the prefabs and managers its buttons rely on. Each SceneObject takes a hierarchy
 * path, a component name (or null) and named field values, and a SceneRef value points at another
 * such path. Objects joins hand-written blocks with the arrays returned by five private helpers,
 * which prefix short relative paths with the Menu or Prefabs root. The full path strings are the
 * only thing tying the pieces together: a reference built in one place must spell exactly the path
 * another place creates. Nothing is cached and no call order is needed, since every read of
 * Objects rebuilds all the arrays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelberia.UnityHost
{
    /// <summary>
    /// The start scene's in-session menu (the wrist menu setup, PlatformSpecificSetup's InSessionMenu):
    /// its menu bar, shown while the user is in a space, with a page of functions and a page of drawing
    /// tools, and the prefabs its functions spawn (the list windows, the tips, the attention ping's
    /// beacon, the web browser viewer). Paths and fields as in StartScene.
    /// </summary>
    public static class SessionMenu
    {
        /// <summary>
        /// Root path of the menu, with its pages as direct children (Main, Drawing, Beacons).
        /// Button joins it with a page-relative path, so Button("Main/Ping", ...) yields
        /// "UI2D/WristMenu/Main/Ping". The OpenGroup buttons' _group references and the
        /// _drawingGroup reference are also built from this constant, so they match the
        /// WristMenuGroup objects declared at Menu + "/Drawing" and Menu + "/Main". Changing a
        /// page's name means changing both the group object and every Button path and reference
        /// that names it.
        /// </summary>
        private const string Menu = "UI2D/WristMenu";
        /// <summary>
        /// Root path under which every prefab in this file lives. ListWindow, Beacon, EntryButton
        /// and ReportEntry prefix their name argument with it, while ListWindow's entry argument
        /// and the inline blocks spell it out as Prefabs + "/...". For example,
        /// EntryButton("ContentEntry/Normal/Lock", ...) creates
        /// "UI2D/Prefabs/ContentEntry/Normal/Lock". That is the same path that
        /// ContentListObjectEntry's _lockContentBtn and _lockBtnTooltip reference, so both
        /// spellings must keep agreeing.
        /// </summary>
        private const string Prefabs = "UI2D/Prefabs";

        /// <summary>
        /// The outer array has type SceneObject[][], and each element is either an inline block or
        /// a helper's array. SelectMany flattens it in the order written, so the menu setup and
        /// pages come first and the web browser block comes last. A single path often appears
        /// several times, once per component: the Menu path carries both WristMenuFunctions and
        /// WristMenu. Only the Main page has _isDefault; the Drawing and Beacons pages start with
        /// Active false. In the bounds override, each of 15 names becomes (name, new SceneAsset())
        /// and ("_MRTKHandlesLayer", "Default") is appended, so the (object) cast is what makes
        /// both tuple shapes (string, object).
        /// </summary>
        public static IEnumerable<SceneObject> Objects => new[]
        {
            new[]
            {
                new SceneObject("PlatformSpecificSetup/InSessionMenu", "PcInSessionMenuSetup", ("_wristMenu", new SceneRef(Menu)),
                    ("_participantListPrefab", new SceneRef(Prefabs + "/ParticipantList")), ("_environmentLockListPrefab", new SceneRef(Prefabs + "/ContentList")),
                    ("_spaceReportPrefab", new SceneRef(Prefabs + "/SpaceReport")), ("_iotDeviceListPrefab", new SceneRef(Prefabs + "/IotDeviceList")),
                    ("_iotDataPointListPrefab", new SceneRef(Prefabs + "/IotDataPointList")), ("_tipsAndTricksPrefab", new SceneRef(Prefabs + "/TipsAndTricks")),
                    ("_screenshotCanvasPrefab", new SceneRef(Prefabs + "/ScreenshotCountdown"))),
                new SceneObject(Menu, "WristMenuFunctions", ("_drawingGroup", new SceneRef(Menu + "/Drawing"))),
                new SceneObject(Menu, "WristMenu"),
                new SceneObject(Menu + "/Main", "WristMenuGroup", ("_isDefault", true)),
                new SceneObject(Menu + "/Drawing", "WristMenuGroup") { Active = false },
                new SceneObject(Menu + "/Beacons", "WristMenuGroup") { Active = false },
            },
            Button("Main/Participants", "ParticipantList", "Participants"),
            Button("Main/Environment", "EnvironmentList", "Environment"),
            Button("Main/Ping", "AttentionPing", "Attention ping"),
            Button("Main/Browser", "WebBrowser", "Web browser"),
            Button("Main/Measure", "Measurement", "Measure"),
            Button("Main/Report", "SpaceReport", "Space report"),
            Button("Main/Drawing", "OpenGroup", "Drawing", ("_group", new SceneRef(Menu + "/Drawing"))),
            Button("Main/Beacons", "OpenGroup", "Beacons", ("_group", new SceneRef(Menu + "/Beacons"))),
            Button("Main/Iot", "Content", "IoT devices", ("_contentType", BelvoTo.ContentSystem.ContentType.Iot)),
            Button("Main/Screenshot", "CaptureImage", "Screenshot"),
            Button("Main/Call", "VideoCallStart", "Call"),
            Button("Main/EndCall", "VideoCallStop", "End call"),
            Button("Main/MuteOthers", "MuteAllOthers", "Mute others"),
            Button("Main/Leave", "Exit", "Leave"),
            Button("Drawing/Pen", "PenColor", "Pen", ("_colorIndex", 1)),
            Button("Drawing/Eraser", "Eraser", "Eraser"),
            Button("Drawing/Board", "Board", "Board"),
            Button("Drawing/Back", "OpenGroup", "Back", ("_group", new SceneRef(Menu + "/Main"))),
            Button("Beacons/Standard", "BeaconStandard", "Beacon"),
            Button("Beacons/Arrow", "BeaconArrow", "Arrow"),
            Button("Beacons/Circle", "BeaconCircle", "Circle"),
            Button("Beacons/DeleteAll", "BeaconDeleteAll", "Delete all"),
            Button("Beacons/Back", "OpenGroup", "Back", ("_group", new SceneRef(Menu + "/Main"))),

            // The list windows the setup spawns, their rows, and the tips window.
            ListWindow("ParticipantList", "ParticipantListWindow", Prefabs + "/ParticipantEntry"),
            new[]
            {
                new SceneObject(Prefabs + "/ParticipantEntry", "Button"),
                new SceneObject(Prefabs + "/ParticipantEntry", "SynergyTooltipTrigger"),
                new SceneObject(Prefabs + "/ParticipantEntry", "ParticipantListEntry", ("_mainButton", new SceneRef(Prefabs + "/ParticipantEntry")),
                    ("_titleText", new SceneRef(Prefabs + "/ParticipantEntry/Name")), ("_distanceText", new SceneRef(Prefabs + "/ParticipantEntry/Distance")),
                    ("_muteButton", new SceneRef(Prefabs + "/ParticipantEntry/Mute")), ("_muteButtonHolder", new SceneRef(Prefabs + "/ParticipantEntry/MuteFrame")),
                    ("_muteRequestSpinner", new SceneRef(Prefabs + "/ParticipantEntry/MuteSpinner")),
                    ("_muteIcons", new List<Sprite> { null, null }), ("_muteHints", new List<string> { "Ask to unmute", "Mute" })),
                new SceneObject(Prefabs + "/ParticipantEntry/Name", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/ParticipantEntry/Distance", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/ParticipantEntry/MuteFrame", null),
                new SceneObject(Prefabs + "/ParticipantEntry/Mute", "Button"),
                new SceneObject(Prefabs + "/ParticipantEntry/Mute", "Image"),
                new SceneObject(Prefabs + "/ParticipantEntry/Mute", "SynergyTooltipTrigger"),
                new SceneObject(Prefabs + "/ParticipantEntry/MuteSpinner", null) { Active = false },
            },
            // The space's content list: a row per viewer of the kinds it has headings for and of measurements (lock, unlock, delete), and the environment's audio settings.
            ListWindow("ContentList", "ContentListWindow", null,
                ("_lockAllContentBtn", new SceneRef(Prefabs + "/ContentList/LockAll")), ("_unlockAllContentBtn", new SceneRef(Prefabs + "/ContentList/UnlockAll")),
                ("AllowedTypes", new List<BelvoTo.ContentSystem.ContentType> { BelvoTo.ContentSystem.ContentType.Model, BelvoTo.ContentSystem.ContentType.Pdf,
                    BelvoTo.ContentSystem.ContentType.Video, BelvoTo.ContentSystem.ContentType.Image, BelvoTo.ContentSystem.ContentType.WebBrowser, BelvoTo.ContentSystem.ContentType.Note,
                    BelvoTo.ContentSystem.ContentType.Sketch, BelvoTo.ContentSystem.ContentType.Procedure, BelvoTo.ContentSystem.ContentType.IoTDashboard,
                    BelvoTo.ContentSystem.ContentType.Portal, BelvoTo.ContentSystem.ContentType.Whiteboard, BelvoTo.ContentSystem.ContentType.Measurement }),
                ("_iconList", new SceneAsset[0]), ("_objectEntryPrefab", new SceneRef(Prefabs + "/ContentEntry")),
                ("_environmentSpatialFalloffEntryPrefab", new SceneRef(Prefabs + "/FalloffEntry"))),
            new[]
            {
                new SceneObject(Prefabs + "/ContentEntry", "HighlightSettings"),
                new SceneObject(Prefabs + "/ContentEntry", "OverlayButtonMeshHolder"),
                new SceneObject(Prefabs + "/ContentEntry", "OverlayMeshHighlighter", ("_meshHolder", new SceneRef(Prefabs + "/ContentEntry")),
                    ("_highlightSettings", new SceneRef(Prefabs + "/ContentEntry")), ("_toggle", new SceneRef(Prefabs + "/ContentEntry/Highlight"))),
                new SceneObject(Prefabs + "/ContentEntry", "ContentListObjectEntry", ("_nameTxt", new SceneRef(Prefabs + "/ContentEntry/Name")),
                    ("_makeEnvironmentBtn", new SceneRef(Prefabs + "/ContentEntry/Normal/Pin")), ("_makeNormalBtn", new SceneRef(Prefabs + "/ContentEntry/Normal/Unpin")),
                    ("_lockContentBtn", new SceneRef(Prefabs + "/ContentEntry/Normal/Lock")), ("_unlockContentBtn", new SceneRef(Prefabs + "/ContentEntry/Normal/Unlock")),
                    ("_lockBtnTooltip", new SceneRef(Prefabs + "/ContentEntry/Normal/Lock")), ("_unlockBtnTooltip", new SceneRef(Prefabs + "/ContentEntry/Normal/Unlock")),
                    ("_openDeleteMenuBtn", new SceneRef(Prefabs + "/ContentEntry/Normal/Delete")), ("_normalMenu", new SceneRef(Prefabs + "/ContentEntry/Normal")),
                    ("_deleteMenu", new SceneRef(Prefabs + "/ContentEntry/DeleteMenu")), ("_deleteBtn", new SceneRef(Prefabs + "/ContentEntry/DeleteMenu/Delete")),
                    ("_closeDeleteMenuBtn", new SceneRef(Prefabs + "/ContentEntry/DeleteMenu/Cancel")), ("_meshHolder", new SceneRef(Prefabs + "/ContentEntry")),
                    ("_meshHighlighter", new SceneRef(Prefabs + "/ContentEntry"))),
                new SceneObject(Prefabs + "/ContentEntry/Name", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/ContentEntry/Highlight", "Toggle"),
                new SceneObject(Prefabs + "/ContentEntry/DeleteMenu", null) { Active = false },
            },
            EntryButton("ContentEntry/Normal/Lock", "Lock", tooltip: true),
            EntryButton("ContentEntry/Normal/Unlock", "Unlock", tooltip: true),
            EntryButton("ContentEntry/Normal/Pin", "Pin to the room"),
            EntryButton("ContentEntry/Normal/Unpin", "Unpin"),
            EntryButton("ContentEntry/Normal/Delete", "Delete"),
            EntryButton("ContentEntry/DeleteMenu/Delete", "Delete"),
            EntryButton("ContentEntry/DeleteMenu/Cancel", "Cancel"),
            new[]
            {
                new SceneObject(Prefabs + "/FalloffEntry", "ContentListEnvironmentSpatialFalloffEntry", ("_normalMode", new SceneRef(Prefabs + "/FalloffEntry/Normal")),
                    ("_distanceMode", new SceneRef(Prefabs + "/FalloffEntry/Distance")), ("_distanceModeCanvasGroup", new SceneRef(Prefabs + "/FalloffEntry/Distance")),
                    ("_slider", new SceneRef(Prefabs + "/FalloffEntry/Distance/Slider")), ("_sliderBarImage", new SceneRef(Prefabs + "/FalloffEntry/Distance/Slider")),
                    ("_sliderKnobImage", new SceneRef(Prefabs + "/FalloffEntry/Distance/Slider")), ("_distanceText", new SceneRef(Prefabs + "/FalloffEntry/Normal/Distance")),
                    ("_distanceThresholds", new List<int> { 25, 50 }), ("_distanceIcons", new List<Sprite> { null, null, null }),
                    ("_distanceImage1", new SceneRef(Prefabs + "/FalloffEntry/Normal/Icon")), ("_distanceImage2", new SceneRef(Prefabs + "/FalloffEntry/Distance/Icon"))),
                new SceneObject(Prefabs + "/FalloffEntry/Normal/Title", "TextMeshProUGUI", ("text", "Audio falloff")),
                new SceneObject(Prefabs + "/FalloffEntry/Normal/Toggle", "Button",
                    ("onClick", new SceneCall(Prefabs + "/FalloffEntry", "ContentListEnvironmentSpatialFalloffEntry", "OnDistanceButtonPressed"))),
                new SceneObject(Prefabs + "/FalloffEntry/Normal/Toggle/Label", "TextMeshProUGUI", ("text", "Falloff on/off")),
                new SceneObject(Prefabs + "/FalloffEntry/Normal/Distance", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/FalloffEntry/Normal/Icon", "Image"),
                new SceneObject(Prefabs + "/FalloffEntry/Distance", "CanvasGroup") { Active = false },
                new SceneObject(Prefabs + "/FalloffEntry/Distance/Slider", "Slider"),
                new SceneObject(Prefabs + "/FalloffEntry/Distance/Slider", "Image"),
                new SceneObject(Prefabs + "/FalloffEntry/Distance/Icon", "Image"),
                new SceneObject(Prefabs + "/ContentList/LockAll", "Button"),
                new SceneObject(Prefabs + "/ContentList/LockAll/Label", "TextMeshProUGUI", ("text", "Lock all")),
                new SceneObject(Prefabs + "/ContentList/UnlockAll", "Button"),
                new SceneObject(Prefabs + "/ContentList/UnlockAll/Label", "TextMeshProUGUI", ("text", "Unlock all")),
            },
            // The space report: its sections' headers and entries (an entry's details fold out as entries of the child prefab).
            ListWindow("SpaceReport", "SpaceReportWindow", Prefabs + "/SpaceReportEntry", ("_headerPrefab", new SceneRef(Prefabs + "/SpaceReportHeader"))),
            ReportEntry("SpaceReportEntry", "SpaceReportChildEntry"),
            ReportEntry("SpaceReportChildEntry", "SpaceReportChildEntry"),
            new[]
            {
                new SceneObject(Prefabs + "/SpaceReportHeader", "SpaceReportHeaderView", ("_icon", new SceneRef(Prefabs + "/SpaceReportHeader/Icon")),
                    ("_iconHolder", new SceneRef(Prefabs + "/SpaceReportHeader/Icon")), ("_titleText", new SceneRef(Prefabs + "/SpaceReportHeader/Title"))),
                new SceneObject(Prefabs + "/SpaceReportHeader/Icon", "Image"),
                new SceneObject(Prefabs + "/SpaceReportHeader/Title", "TextMeshProUGUI"),
            },
            ListWindow("IotDeviceList", "IotDeviceListWindow", Prefabs + "/IotDeviceEntry"),
            ListWindow("IotDataPointList", "IotDataPointListWindow", Prefabs + "/IotDataPointEntry", ("_placeButton", new SceneRef(Prefabs + "/IotDataPointList/Place")),
                ("_backButton", new SceneRef(Prefabs + "/IotDataPointList/Back")), ("_counterText", new SceneRef(Prefabs + "/IotDataPointList/Counter"))),
            new[]
            {
                new SceneObject(Prefabs + "/IotDataPointList/Place", "Button"),
                new SceneObject(Prefabs + "/IotDataPointList/Back", "Button"),
                new SceneObject(Prefabs + "/IotDataPointList/Counter", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/IotDataPointList/Place/Label", "TextMeshProUGUI", ("text", "Place")),
                new SceneObject(Prefabs + "/IotDataPointList/Back/Label", "TextMeshProUGUI", ("text", "Back")),
                new SceneObject(Prefabs + "/IotDeviceEntry", "Button"),
                new SceneObject(Prefabs + "/IotDeviceEntry", "IotDeviceListEntry", ("_mainButton", new SceneRef(Prefabs + "/IotDeviceEntry")),
                    ("_titleText", new SceneRef(Prefabs + "/IotDeviceEntry/Name"))),
                new SceneObject(Prefabs + "/IotDeviceEntry/Name", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/IotDataPointEntry", "Button"),
                new SceneObject(Prefabs + "/IotDataPointEntry", "IotDataPointListEntry", ("_mainButton", new SceneRef(Prefabs + "/IotDataPointEntry")),
                    ("_titleText", new SceneRef(Prefabs + "/IotDataPointEntry/Name")), ("_checkmarkImage", new SceneRef(Prefabs + "/IotDataPointEntry/Checkmark"))),
                new SceneObject(Prefabs + "/IotDataPointEntry/Name", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/IotDataPointEntry/Checkmark", "Image"),
                // The screenshot's countdown before the user's view, and the uploader that names and uploads it.
                new SceneObject(Prefabs + "/ScreenshotCountdown", "ScreenshotCountdown", ("_countDownImage", new SceneRef(Prefabs + "/ScreenshotCountdown/Image")),
                    ("_countdownSprites", new Sprite[3])),
                new SceneObject(Prefabs + "/ScreenshotCountdown/Image", "Image"),
                new SceneObject(Prefabs + "/ScreenshotUploader", "ScreenshotUploaderUI", ("_imageCaptureUploaderUI", new SceneRef(Prefabs + "/ScreenshotUploader/Form"))),
                new SceneObject(Prefabs + "/ScreenshotUploader/Form", "ImageCaptureUploaderUI", ("_preview", new SceneRef(Prefabs + "/ScreenshotUploader/Form/Preview")),
                    ("_titleInputField", new SceneRef(Prefabs + "/ScreenshotUploader/Form/Title")), ("tagSearchInputField", new SceneRef(Prefabs + "/ScreenshotUploader/Form/TagSearch")),
                    ("_uploadButton", new SceneRef(Prefabs + "/ScreenshotUploader/Form/Upload")), ("_cancelButton", new SceneRef(Prefabs + "/ScreenshotUploader/Form/Cancel")),
                    ("loadingPanel", new SceneRef(Prefabs + "/ScreenshotUploader/Form/Loading"))),
                new SceneObject(Prefabs + "/ScreenshotUploader/Form/Preview", "RawImage"),
                new SceneObject(Prefabs + "/ScreenshotUploader/Form/Title", "TMP_InputField"),
                new SceneObject(Prefabs + "/ScreenshotUploader/Form/TagSearch", "TMP_InputField"),
                new SceneObject(Prefabs + "/ScreenshotUploader/Form/Upload", "Button"),
                new SceneObject(Prefabs + "/ScreenshotUploader/Form/Upload/Label", "TextMeshProUGUI", ("text", "Upload")),
                new SceneObject(Prefabs + "/ScreenshotUploader/Form/Cancel", "Button"),
                new SceneObject(Prefabs + "/ScreenshotUploader/Form/Cancel/Label", "TextMeshProUGUI", ("text", "Cancel")),
                new SceneObject(Prefabs + "/ScreenshotUploader/Form/Loading", "UploadLoadingPanel") { Active = false },
                new SceneObject(Prefabs + "/TipsAndTricks", "TipsAndTricksDisplayer", ("_tipTitle", new SceneRef(Prefabs + "/TipsAndTricks/Title")),
                    ("_tipShortDescription", new SceneRef(Prefabs + "/TipsAndTricks/Short")), ("_tipLongDescription", new SceneRef(Prefabs + "/TipsAndTricks/Long")),
                    ("_subCategorytitle", new SceneRef(Prefabs + "/TipsAndTricks/Category")), ("_tipImage", new SceneRef(Prefabs + "/TipsAndTricks/Image")),
                    ("_mainCategories", new SceneRef(Prefabs + "/TipsAndTricks/Categories")), ("_subCategories", new SceneRef(Prefabs + "/TipsAndTricks/SubCategories")),
                    ("_detailTipContentList", new SceneRef(Prefabs + "/TipsAndTricks/Details")), ("_closeButton", new SceneRef(Prefabs + "/TipsAndTricks/Close")),
                    ("_platformSpecificTogglebutton", new SceneRef(Prefabs + "/TipsAndTricks/PlatformOnly")), ("_buttonPrefab", new SceneRef(Prefabs + "/Workspace"))),
                new SceneObject(Prefabs + "/TipsAndTricks/Title", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/TipsAndTricks/Short", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/TipsAndTricks/Long", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/TipsAndTricks/Category", "TextMeshProUGUI"),
                new SceneObject(Prefabs + "/TipsAndTricks/Image", "RawImage"),
                new SceneObject(Prefabs + "/TipsAndTricks/Categories", "RectTransform"),
                new SceneObject(Prefabs + "/TipsAndTricks/SubCategories", "RectTransform"),
                new SceneObject(Prefabs + "/TipsAndTricks/Details", "RectTransform"),
                new SceneObject(Prefabs + "/TipsAndTricks/Close", "Button"),
                new SceneObject(Prefabs + "/TipsAndTricks/PlatformOnly", "Toggle"),
            },

            // The drawing tools the tool manager spawns in the session by their names (the eraser's told apart from the
            // menu's Eraser button, as resources are found by name): the hand grabs one and it is
            // held until let go; the pen, held, spawns its tip, which draws. The interaction manager publishes what is held.
            new[]
            {
                new SceneObject(Prefabs + "/Brush", "PhotonView"),
                new SceneObject(Prefabs + "/Brush", "PaintBrushBase"),
                new SceneObject(Prefabs + "/Brush", "ObjectManipulator", ("onManipulationStarted", new SceneCall(Prefabs + "/Brush", "PaintBrushBase", "Grab")),
                    ("onManipulationEnded", new SceneCall(Prefabs + "/Brush", "PaintBrushBase", "Release"))),
                new SceneObject(Prefabs + "/DrawingPenTip", "DrawingPenTip"),
                new SceneObject(Prefabs + "/DrawingPenTip", "DrawingSynchronizer"),
                new SceneObject(Prefabs + "/DrawingPenTip", "SynergyDrawingImplementor"),
                new SceneObject(Prefabs + "/EraserTool", "PhotonView"),
                new SceneObject(Prefabs + "/EraserTool", "EraseBrushBase"),
                new SceneObject(Prefabs + "/EraserTool", "ObjectManipulator", ("onManipulationStarted", new SceneCall(Prefabs + "/EraserTool", "EraseBrushBase", "Grab")),
                    ("onManipulationEnded", new SceneCall(Prefabs + "/EraserTool", "EraseBrushBase", "Release"))),
                new SceneObject("Managers/ObjectInteractionManager", "ObjectInteractionManager"),
            },

            // The environment's audio settings, shared in the session through their room object.
            new[]
            {
                new SceneObject("Managers/EnvironmentSettingsManager", "EnvironmentSettingsManager",
                    ("_environmentSettingsNetworkSyncPrefab", new SceneRef(Prefabs + "/EnvironmentSettingsSync"))),
                new SceneObject(Prefabs + "/EnvironmentSettingsSync", "PhotonView"),
                new SceneObject(Prefabs + "/EnvironmentSettingsSync", "EnvironmentSettingsNetworkSync"),
            },

            // The avatar model the configurator previews (a blank one: the tree has no avatar art), the camera box
            // that films it, and the configurator's image of it.
            new[]
            {
                new SceneObject("Managers/AvatarManager", "SynergyAvatarManager", ("_cameraBox", new SceneRef("Managers/AvatarManager/CameraBox"))),
                new SceneObject("Managers/AvatarManager/CameraBox", "AvatarCameraBox", ("_camera", new SceneRef("Managers/AvatarManager/CameraBox/Camera")),
                    ("_avatarAnchor", new SceneRef("Managers/AvatarManager/CameraBox/Anchor")), ("_halo", new SceneRef("Managers/AvatarManager/CameraBox/Halo"))),
                new SceneObject("Managers/AvatarManager/CameraBox/Camera", "Camera"),
                new SceneObject("Managers/AvatarManager/CameraBox/Anchor", null),
                new SceneObject("Managers/AvatarManager/CameraBox/Halo", null) { Active = false },
                new SceneObject("UI2D/AvatarConfigurator/Background/Preview", "RawImage"),
                new SceneObject("UI2D/AvatarConfigurator", "AvatarConfigurator", ("_avatarImage", new SceneRef("UI2D/AvatarConfigurator/Background/Preview"))),
                new SceneObject(Prefabs + "/AvatarModel", "SynergyAvatar",
                    ("_head", new SceneRef(Prefabs + "/AvatarModel/Head")), ("_equipmentRoot", new SceneRef(Prefabs + "/AvatarModel/Equipment")),
                    ("_leftHandTrackerObject", new SceneRef(Prefabs + "/AvatarModel/LeftHand")), ("_rightHandTrackerObject", new SceneRef(Prefabs + "/AvatarModel/RightHand"))),
                new SceneObject(Prefabs + "/AvatarModel/Head", null),
                new SceneObject(Prefabs + "/AvatarModel/Equipment", null),
                new SceneObject(Prefabs + "/AvatarModel/LeftHand", null),
                new SceneObject(Prefabs + "/AvatarModel/RightHand", null),
            },

            // The attention ping's beacon, which the ping manager spawns in the session by its name, and the beacons the
            // beacon manager places (each follows the mouse until a click puts it down).
            Beacon("BeaconStandard"),
            Beacon("BeaconArrow"),
            Beacon("BeaconCircle"),
            new[]
            {
                new SceneObject("Managers/BeaconManager", "BeaconManager", ("_standardBeaconPrefab", new SceneRef(Prefabs + "/BeaconStandard")),
                    ("_arrowBeaconPrefab", new SceneRef(Prefabs + "/BeaconArrow")), ("_circleBeaconPrefab", new SceneRef(Prefabs + "/BeaconCircle"))),
                new SceneObject("Managers/AttentionPingManager", "AttentionPingManager", ("_drawAttentionBeaconPrefab", new SceneRef(Prefabs + "/AttentionPing"))),
                new SceneObject(Prefabs + "/AttentionPing", "PhotonView"),
                new SceneObject(Prefabs + "/AttentionPing", "AttentionPingController"),
            },

            // The web browser viewer the viewer spawner makes for a web browser's content: its browser
            // (the web view, its close button and mouse wheel) opens the portal of the servers' default address.
            new[]
            {
                new SceneObject("Managers/ContentSpaceManager", "ContentSpaceManager", ("_viewerSpawner", new SceneRef("Managers/ModelLayerUiPlatformSetup"))),
                new SceneObject("Managers/ModelLayerUiPlatformSetup", "ContentViewerSpawner", ("_viewerRootPrefab", new SceneRef(Prefabs + "/ViewerRoot")),
                    ("_viewerPrefabs", new[] { new SceneAsset(("ContentType", "WebBrowser"), ("Prefab", new SceneRef(Prefabs + "/WebBrowserViewer"))),
                        new SceneAsset(("ContentType", "Procedure"), ("Prefab", new SceneRef(Prefabs + "/ProcedureViewer"))) })),
                // A viewer's root: the hand grabs and moves it, within its bounds, unless it is locked; its messages go through its view.
                new SceneObject(Prefabs + "/ViewerRoot", "BoxCollider"),
                new SceneObject(Prefabs + "/ViewerRoot", "PhotonView"),
                new SceneObject(Prefabs + "/ViewerRoot", "CommonViewerRoot", ("_uiRoot", new SceneRef(Prefabs + "/ViewerRoot/UI"))),
                new SceneObject(Prefabs + "/ViewerRoot", "BoundsControlOverride", ("_boundsOverride", new SceneRef(Prefabs + "/ViewerRoot")),
                    ("_scaleHandlesConfig", new SceneAsset()), ("_rotationHandlesConfig", new SceneAsset()), ("_translationHandlesConfig", new SceneAsset())),
                new SceneObject(Prefabs + "/ViewerRoot", "ObjectManipulatorOverride", ("_ignoreInputActions", new SceneAsset[0]), ("_ignoreInputActionsVr", new SceneAsset[0])),
                new SceneObject(Prefabs + "/ViewerRoot", "InteractionController"),
                new SceneObject(Prefabs + "/ViewerRoot", "Rigidbody"),
                new SceneObject(Prefabs + "/ViewerRoot", "MRTK_Bounds_Override", new[] { "_boundingBoxPermission", "_defaultBoxDisplayConfig", "_procedureBoxDisplayConfig",
                    "_gizmoInteractionBoxDisplayConfig", "_emptyBoxdisplayConfiguration", "_2DTranslationHandlesConfiguration", "_3DTranslationHandlesConfiguration",
                    "_emptyTranslationHandlesConfiguration", "_2DRotationHandlesConfiguration", "_3DRotationHandlesConfiguration", "_procedureRotationHandlesConfiguration",
                    "_emptyRotationHandlesConfiguration", "_defaultScaleHandlesConfiguration", "_procedureScaleHandlesConfiguration", "_emptyScaleHandlesConfiguration",
                }.Select(asset => (asset, (object)new SceneAsset())).Append(("_MRTKHandlesLayer", "Default")).ToArray()),
                new SceneObject(Prefabs + "/ViewerRoot/UI", "ContentEditMenu"),
                new SceneObject("Managers/InternetBrowserManager", "InternetBrowserManager", ("_homeAddress", "http://localhost:5080/xr/portal")),
                new SceneObject(Prefabs + "/WebBrowserViewer", "WebBrowserViewer", ("_browserPrefab", new SceneRef(Prefabs + "/WebBrowser"))),
                new SceneObject(Prefabs + "/WebBrowser", "RectTransform"),
                new SceneObject(Prefabs + "/WebBrowser", "WebBrowserMouseWheelScrollHandler"),
                new SceneObject(Prefabs + "/WebBrowser", "CreateCustomWebBrowser", ("_defaultInitialURL", "http://localhost:5080/xr/portal"),
                    ("_closeBrowserButton", new SceneRef(Prefabs + "/WebBrowser/Close"))),
                new SceneObject(Prefabs + "/WebBrowser/View", "CanvasWebViewPrefab"),
                new SceneObject(Prefabs + "/WebBrowser/Close", "Button"),
                new SceneObject(Prefabs + "/WebBrowser/Close/Label", "TextMeshProUGUI", ("text", "Close")),
            },
        }.SelectMany(objects => objects);

        /// <summary>A button of the menu (under a page) with its function and label.</summary>
        private static SceneObject[] Button(string path, string function, string label, params (string Field, object Value)[] fields)
        {
            // Returns three objects that share one menu path. The first two are the Button and
            // WristButton components on the button object itself, and the third is a Label child
            // whose TextMeshProUGUI text is the label. Prepend puts ("_function", function) ahead
            // of any extra fields, so the function name is always the first WristButton field. For
            // Button("Main/Drawing", "OpenGroup", "Drawing", ("_group", ref)), the WristButton
            // fields become [("_function", "OpenGroup"), ("_group", ref)]. A call with no extra
            // fields gets only _function, because params then passes an empty array.
            return new[]
            {
                new SceneObject($"{Menu}/{path}", "Button"),
                new SceneObject($"{Menu}/{path}", "WristButton", fields.Prepend(("_function", function)).ToArray()),
                new SceneObject($"{Menu}/{path}/Label", "TextMeshProUGUI", ("text", label)),
            };
        }

        /// <summary>A beacon's prefab: it is placed and coloured.</summary>
        private static SceneObject[] Beacon(string name)
        {
            // Adds three components to the single path Prefabs + "/" + name, so each beacon is one
            // object carrying PhotonView, BeaconController and BeaconColorController. The name
            // strings passed in ("BeaconStandard", "BeaconArrow", "BeaconCircle") must match the
            // paths that BeaconManager's three prefab fields reference in the inline block. They
            // are also the same strings the Beacons page buttons pass as their _function values.
            // Renaming a beacon therefore means changing the Beacon call, the matching
            // BeaconManager reference and the menu button's function name together.
            return new[]
            {
                new SceneObject($"{Prefabs}/{name}", "PhotonView"),
                new SceneObject($"{Prefabs}/{name}", "BeaconController"),
                new SceneObject($"{Prefabs}/{name}", "BeaconColorController"),
            };
        }

        /// <summary>A button of a list entry's prefab, with its label (and tooltip).</summary>
        private static SceneObject[] EntryButton(string path, string label, bool tooltip = false)
        {
            // Always starts with the Button and its Label child carrying the given text. A list is
            // used instead of an array literal because the tooltip trigger is only sometimes
            // present. For example, EntryButton("ContentEntry/Normal/Pin", "Pin to the room")
            // yields two objects, while the Lock and Unlock calls yield three. Those two calls are
            // the only ones with tooltip set, which matches ContentListObjectEntry having only
            // _lockBtnTooltip and _unlockBtnTooltip, each referencing the button's own path.
            var objects = new List<SceneObject>
            {
                new SceneObject($"{Prefabs}/{path}", "Button"),
                new SceneObject($"{Prefabs}/{path}/Label", "TextMeshProUGUI", ("text", label)),
            };
            // The tooltip trigger sits on the button's own path, not the label's, and is appended
            // after the label. The order for a tooltip button is therefore Button, Label,
            // SynergyTooltipTrigger.
            if (tooltip) objects.Add(new SceneObject($"{Prefabs}/{path}", "SynergyTooltipTrigger"));
            // Returned as an array so that every helper and inline block has the same
            // SceneObject[] element type for the outer array in Objects.
            return objects.ToArray();
        }

        /// <summary>A space report entry's prefab: its description (a button), value, fold buttons, issue marks and child entries.</summary>
        private static SceneObject[] ReportEntry(string name, string child)
        {
            // The name argument sets this prefab's own path, and child names the prefab referenced
            // as _childPrefab. ReportEntry("SpaceReportEntry", "SpaceReportChildEntry") points the
            // top-level entry at the child prefab. ReportEntry("SpaceReportChildEntry",
            // "SpaceReportChildEntry") points the child prefab at itself, so child entries
            // reference their own prefab for deeper levels. Both calls build the same sub-objects
            // under their own path.
            string path = $"{Prefabs}/{name}";
            // Yields ten objects: the SpaceReportEntryView root plus nine children. Each of the
            // view's SceneRef fields names exactly one of those children, except _descriptionText,
            // which points at the Description button's Label. The Warning, Error and Indent
            // children are declared with a null component name and only serve as reference
            // targets. Renaming any child path here must be mirrored in the view's matching field
            // in the same literal.
            return new[]
            {
                new SceneObject(path, "SpaceReportEntryView", ("_childContainer", new SceneRef(path + "/Children")), ("_childPrefab", new SceneRef($"{Prefabs}/{child}")),
                    ("_descriptionButton", new SceneRef(path + "/Description")), ("_foldInButton", new SceneRef(path + "/FoldIn")), ("_foldOutButton", new SceneRef(path + "/FoldOut")),
                    ("_descriptionText", new SceneRef(path + "/Description/Label")), ("_valueText", new SceneRef(path + "/Value")),
                    ("_warningImage", new SceneRef(path + "/Warning")), ("_errorImage", new SceneRef(path + "/Error")), ("_indentObject", new SceneRef(path + "/Indent"))),
                new SceneObject(path + "/Description", "Button"),
                new SceneObject(path + "/Description/Label", "TextMeshProUGUI"),
                new SceneObject(path + "/Value", "TextMeshProUGUI"),
                new SceneObject(path + "/FoldIn", "Button"),
                new SceneObject(path + "/FoldOut", "Button"),
                new SceneObject(path + "/Children", "RectTransform"),
                new SceneObject(path + "/Warning", null),
                new SceneObject(path + "/Error", null),
                new SceneObject(path + "/Indent", null),
            };
        }

        /// <summary>A list window's prefab: the window with its close button and list (rows of the entry prefab, sections as the workspace list's).</summary>
        private static SceneObject[] ListWindow(string name, string script, string entry, params (string Field, object Value)[] fields)
        {
            // The name argument becomes the window's path, while entry must already be a full
            // path: callers pass Prefabs + "/ParticipantEntry", or null as the ContentList call
            // does. The caller's fields come first and the shared ones are concatenated after
            // them. For ListWindow("IotDataPointList", "IotDataPointListWindow", entry, place,
            // back, counter), the script fields run _placeButton, _backButton, _counterText, then
            // CloseButton, IosNotchMoveTransform, ListParent, ListEntryPrefab,
            // _sectionEntryPrefab.
            string path = $"{Prefabs}/{name}";
            // Yields five objects: a RectTransform and the window script on the window path, the
            // Close button and its "Close" label, and a List child with a ContentSizeFitter.
            // IosNotchMoveTransform references the window path itself, and ListParent references
            // the List child. When entry is null, ListEntryPrefab is set to null instead of a
            // SceneRef, which the ternary allows because null converts to SceneRef.
            // _sectionEntryPrefab is the same Prefabs + "/Organization" path for every window.
            return new[]
            {
                new SceneObject(path, "RectTransform"),
                new SceneObject(path, script, fields.Concat(new (string, object)[]
                {
                    ("CloseButton", new SceneRef(path + "/Close")), ("IosNotchMoveTransform", new SceneRef(path)), ("ListParent", new SceneRef(path + "/List")),
                    ("ListEntryPrefab", entry != null ? new SceneRef(entry) : null), ("_sectionEntryPrefab", new SceneRef(Prefabs + "/Organization")),
                }).ToArray()),
                new SceneObject(path + "/Close", "Button"),
                new SceneObject(path + "/Close/Label", "TextMeshProUGUI", ("text", "Close")),
                new SceneObject(path + "/List", "ContentSizeFitter"),
            };
        }
    }
}
