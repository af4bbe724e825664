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
        private const string Menu = "UI2D/WristMenu";
        private const string Prefabs = "UI2D/Prefabs";

        public static IEnumerable<SceneObject> Objects => new[]
        {
            new[]
            {
                new SceneObject("PlatformSpecificSetup/InSessionMenu", "PcInSessionMenuSetup", ("_wristMenu", new SceneRef(Menu)),
                    ("_participantListPrefab", new SceneRef(Prefabs + "/ParticipantList")), ("_environmentLockListPrefab", new SceneRef(Prefabs + "/ContentList")),
                    ("_spaceReportPrefab", new SceneRef(Prefabs + "/SpaceReport")), ("_iotDeviceListPrefab", new SceneRef(Prefabs + "/IotDeviceList")),
                    ("_iotDataPointListPrefab", new SceneRef(Prefabs + "/IotDataPointList")), ("_tipsAndTricksPrefab", new SceneRef(Prefabs + "/TipsAndTricks"))),
                new SceneObject(Menu, "WristMenuFunctions", ("_drawingGroup", new SceneRef(Menu + "/Drawing"))),
                new SceneObject(Menu, "WristMenu"),
                new SceneObject(Menu + "/Main", "WristMenuGroup", ("_isDefault", true)),
                new SceneObject(Menu + "/Drawing", "WristMenuGroup") { Active = false },
            },
            Button("Main/Participants", "ParticipantList", "Participants"),
            Button("Main/Environment", "EnvironmentList", "Environment"),
            Button("Main/Ping", "AttentionPing", "Attention ping"),
            Button("Main/Browser", "WebBrowser", "Web browser"),
            Button("Main/Measure", "Measurement", "Measure"),
            Button("Main/Drawing", "OpenGroup", "Drawing", ("_group", new SceneRef(Menu + "/Drawing"))),
            Button("Main/Call", "VideoCallStart", "Call"),
            Button("Main/EndCall", "VideoCallStop", "End call"),
            Button("Main/MuteOthers", "MuteAllOthers", "Mute others"),
            Button("Main/Leave", "Exit", "Leave"),
            Button("Drawing/Pen", "PenColor", "Pen", ("_colorIndex", 1)),
            Button("Drawing/Eraser", "Eraser", "Eraser"),
            Button("Drawing/Board", "Board", "Board"),
            Button("Drawing/Back", "OpenGroup", "Back", ("_group", new SceneRef(Menu + "/Main"))),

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
            ListWindow("ContentList", "ContentListWindow", null,
                ("_lockAllContentBtn", new SceneRef(Prefabs + "/ContentList/LockAll")), ("_unlockAllContentBtn", new SceneRef(Prefabs + "/ContentList/UnlockAll"))),
            new[]
            {
                new SceneObject(Prefabs + "/ContentList/LockAll", "Button"),
                new SceneObject(Prefabs + "/ContentList/LockAll/Label", "TextMeshProUGUI", ("text", "Lock all")),
                new SceneObject(Prefabs + "/ContentList/UnlockAll", "Button"),
                new SceneObject(Prefabs + "/ContentList/UnlockAll/Label", "TextMeshProUGUI", ("text", "Unlock all")),
            },
            ListWindow("SpaceReport", "SpaceReportWindow", null),
            ListWindow("IotDeviceList", "IotDeviceListWindow", null),
            ListWindow("IotDataPointList", "IotDataPointListWindow", null, ("_placeButton", new SceneRef(Prefabs + "/IotDataPointList/Place")),
                ("_backButton", new SceneRef(Prefabs + "/IotDataPointList/Back")), ("_counterText", new SceneRef(Prefabs + "/IotDataPointList/Counter"))),
            new[]
            {
                new SceneObject(Prefabs + "/IotDataPointList/Place", "Button"),
                new SceneObject(Prefabs + "/IotDataPointList/Back", "Button"),
                new SceneObject(Prefabs + "/IotDataPointList/Counter", "TextMeshProUGUI"),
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

            // The attention ping's beacon, which the ping manager spawns in the session by its name.
            new[]
            {
                new SceneObject("Managers/AttentionPingManager", "AttentionPingManager", ("_drawAttentionBeaconPrefab", new SceneRef(Prefabs + "/AttentionPing"))),
                new SceneObject(Prefabs + "/AttentionPing", "PhotonView"),
                new SceneObject(Prefabs + "/AttentionPing", "AttentionPingController"),
            },

            // The web browser viewer the viewer spawner makes for a web browser's content: its browser
            // (the web view, its close button and mouse wheel) opens the portal of the servers' default address.
            new[]
            {
                new SceneObject("Managers/ContentSpaceManager", "ContentSpaceManager", ("_viewerSpawner", new SceneRef("Managers/ModelLayerUiPlatformSetup"))),
                new SceneObject("Managers/ModelLayerUiPlatformSetup", "ContentViewerSpawner",
                    ("_viewerPrefabs", new[] { new SceneAsset(("ContentType", "WebBrowser"), ("Prefab", new SceneRef(Prefabs + "/WebBrowserViewer"))) })),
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
            return new[]
            {
                new SceneObject($"{Menu}/{path}", "Button"),
                new SceneObject($"{Menu}/{path}", "WristButton", fields.Prepend(("_function", function)).ToArray()),
                new SceneObject($"{Menu}/{path}/Label", "TextMeshProUGUI", ("text", label)),
            };
        }

        /// <summary>A list window's prefab: the window with its close button and list (rows of the entry prefab, sections as the workspace list's).</summary>
        private static SceneObject[] ListWindow(string name, string script, string entry, params (string Field, object Value)[] fields)
        {
            string path = $"{Prefabs}/{name}";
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
