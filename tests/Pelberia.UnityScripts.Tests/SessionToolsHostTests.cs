/*
 * Drives three in-space tool flows through the host's command strings. Each test starts the saved
 * space with ProcedureHostTests.StartSavedSpace and opens a wrist-menu page. It then sends
 * "press", "mouse", "key", "drag" and "type" commands to ScenePlayer and polls with PlayerLoop.Run
 * until a condition holds or its seconds run out. Results are read from object positions, from the
 * lines of ScenePlayer.ListActiveUi, and for the screenshot from the backend store. Dispose resets
 * the mouse, clears leftover objects, scenes and states through StartTests.ClearLeftovers, and
 * disconnects Photon if it is connected, so each test starts alike.
 */
using System.Linq;
using Pelberia.UnityHost;
using UnityEngine;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// The in-session menu's remote support and drawing tools and the web browser, in a space started in the host
    /// as a user starts it, by the host's input: the menu's buttons, the mouse, the hand's drag and the keys.
    /// </summary>
    public class SessionToolsHostTests : System.IDisposable
    {
        [Fact]
        public void ABeaconFollowsTheMouseUntilAClickPutsItDownAndDeleteAllTakesItAway()
        {
            ProcedureHostTests.StartSavedSpace("OPEN", 3, "Pump");
            // The first press is repeated for up to 5 s, until its reply starts with "Pressed",
            // since the wrist menu may not be there yet just after the space starts.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press UI2D/WristMenu/Main/Beacons").StartsWith("Pressed"), 5f));
            ScenePlayer.Execute("press UI2D/WristMenu/Beacons/Arrow");
            ScenePlayer.Execute("mouse 100 100");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("BeaconArrow(Clone)") != null, 2f));
            var beacon = ScenePlayer.Find("BeaconArrow(Clone)").transform;
            // A condition that never holds just runs frames for the given time, here letting the
            // beacon settle at the corner before its position is read.
            PlayerLoop.Run(() => false, 0.2f);
            var atCorner = beacon.position;
            ScenePlayer.Execute("mouse 960 540");
            Assert.True(PlayerLoop.Run(() => beacon.position != atCorner, 2f));
            // At screen point 960,540 the beacon is expected at x = 0, compared to three decimals.
            Assert.Equal(0f, beacon.position.x, 3);

            // The Mouse0 key puts the beacon down, so the later move back to 100,100 must leave it
            // at the placed position.
            ScenePlayer.Execute("key Mouse0");
            PlayerLoop.Run(() => false, 0.3f);
            var placed = beacon.position;
            ScenePlayer.Execute("mouse 100 100");
            PlayerLoop.Run(() => false, 0.3f);
            Assert.Equal(placed, beacon.position);

            ScenePlayer.Execute("press UI2D/WristMenu/Beacons/DeleteAll");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("BeaconArrow(Clone)") == null, 2f));
        }

        [Fact]
        public void ThePenDrawsAStrokeThatTheEraserTakesAwayTheMeasurementGivesItsLengthAndTheWebBrowsersPageTakesTheTyping()
        {
            ProcedureHostTests.StartSavedSpace("OPEN", 3, "Pump");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press UI2D/WristMenu/Main/Drawing").StartsWith("Pressed"), 5f));
            ScenePlayer.Execute("press UI2D/WristMenu/Drawing/Pen");
            var pen = ScenePlayer.Find("Brush(Clone)").transform;
            var start = pen.position;
            ScenePlayer.Execute("drag Brush(Clone) 0.3 0 0");
            // The drag moves the pen 0.3 along x; the wait also needs the pen to hold no child
            // objects before the stroke is looked for.
            Assert.True(PlayerLoop.Run(() => pen.position == start + new Vector3(0.3f, 0f, 0f) && pen.childCount == 0, 3f));
            Assert.Contains("/Drawings/Stroke: stroke of 11 points", ScenePlayer.ListActiveUi());

            // The eraser appears where the pen did, on the stroke's start.
            ScenePlayer.Execute("press UI2D/WristMenu/Drawing/Eraser");
            // The eraser is dragged 0.2 down from the stroke's start, and the stroke's line must
            // leave the listing.
            ScenePlayer.Execute("drag EraserTool(Clone) 0 -0.2 0");
            Assert.True(PlayerLoop.Run(() => !ScenePlayer.ListActiveUi().Contains("/Drawings/Stroke"), 3f));

            ScenePlayer.Execute("press UI2D/WristMenu/Drawing/Back");
            // The measurement's ends are placed half a metre apart; its label follows the end dragged.
            ScenePlayer.Execute("press UI2D/WristMenu/Main/Measure");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("/Measurement/Label: text \"50.0 cm\""), 3f));
            var label = ScenePlayer.ListActiveUi().Split('\n').Single(line => line.Contains("/Measurement/Label: text"));
            // The label's line is cut before "/Measurement viewer/" to get the path that "drag"
            // takes, with the [2] index. Dragging that end 0.5 m up from ends 50 cm apart gives
            // √(50² + 50²) ≈ 70.7 cm when the drag is at right angles to the first separation.
            ScenePlayer.Execute($"drag {label.Substring(0, label.IndexOf("/Measurement viewer/"))}[2] 0 0.5 0");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("/Measurement/Label: text \"70.7 cm\""), 3f));

            ScenePlayer.Execute("press UI2D/WristMenu/Main/Browser");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("/WebBrowser(Clone)/View: web view"), 5f));
            var page = ScenePlayer.ListActiveUi().Split('\n').Single(line => line.Contains("/WebBrowser(Clone)/View: web view"));
            // The text before ": web view" is the view's path; the typed address must then show in
            // its listing line with the page at 0 px scroll.
            ScenePlayer.Execute($"type {page.Substring(0, page.IndexOf(": web view"))} harbor.example/manuals");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("scrolled 0 px, typed \"harbor.example/manuals\""), 2f));
        }

        [Fact]
        public void TheIotButtonListsTheDevicesAndADevicesDataPointsAndTheScreenshotIsUploadedUnderItsName()
        {
            ProcedureHostTests.StartSavedSpace("OPEN", 3, "Pump");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Execute("press UI2D/WristMenu/Main/Iot").StartsWith("Pressed"), 5f));
            const string devices = "IotDeviceList(Clone)/List/Organization(Clone)/Workspaces/";
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(devices + "IotDeviceEntry(Clone): button \"Pump sensors\""), 5f));
            ScenePlayer.Execute("press " + devices + "IotDeviceEntry(Clone)");
            const string points = "IotDataPointList(Clone)/List/Organization(Clone)/Workspaces/IotDataPointEntry(Clone)";
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains(points + ": button \"Shaft speed (rpm)\""), 2f));
            // The [2] index picks among the same-named data point entries; after the press the
            // list's counter is expected to read "1 / 10".
            ScenePlayer.Execute($"press {points}[2]");
            Assert.Contains("IotDataPointList(Clone)/Counter: text \"1 / 10\"", ScenePlayer.ListActiveUi());

            // The screenshot is taken after its countdown and uploaded under the name typed.
            ScenePlayer.Execute("press UI2D/WristMenu/Main/Screenshot");
            // Up to 6 s is allowed, since the form only appears after the screenshot's countdown.
            Assert.True(PlayerLoop.Run(() => ScenePlayer.Find("ScreenshotUploader(Clone)/Form/Title") != null, 6f));
            ScenePlayer.Execute("type ScreenshotUploader(Clone)/Form/Title Valve check");
            ScenePlayer.Execute("press ScreenshotUploader(Clone)/Form/Upload");
            Assert.True(PlayerLoop.Run(() => ScenePlayer.ListActiveUi().Contains("RequestPopup/Header: text \"Image uploaded\""), 5f));
            var store = XrBackend.Start().Store;
            // The upload is looked for in the store's "xrfiles" records under the typed title plus
            // ".jpg"; Single fails on none or on more than one match.
            var uploaded = store.All("xrfiles").Single(file => (string)file["originalFileName"] == "Valve check.jpg");
            // The record is removed so that a later run again finds exactly one file of that name.
            store.Remove("xrfiles", (string)uploaded["id"], "id");
        }

        public void Dispose()
        {
            // Mouse commands set Input.mousePosition, so it goes back to zero before the next
            // test.
            Input.mousePosition = Vector3.zero;
            StartTests.ClearLeftovers();
            if (Photon.Pun.PhotonNetwork.IsConnected)
            {
                Photon.Pun.PhotonNetwork.Disconnect();
            }
        }
    }
}
