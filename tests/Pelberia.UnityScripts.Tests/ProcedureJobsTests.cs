/*
 * Exercises the procedure player, the JSON editor and their helpers against a small two-step
 * procedure written to a temporary folder. LoadedPlayer publishes the platform, user and manager
 * states, builds a viewer with ProcedureFileViewer, reads the file and sets it up in the viewer's
 * player. EditedProcedure instead loads the start scene and opens the same file in edit mode
 * inside a space. Tests then drive the player or editor and let frames pass through PlayerLoop
 * until a condition holds. States published through Publish or added directly go into _states, and
 * Dispose destroys the root objects, unpublishes those states and the start's states, and deletes
 * the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BelvoTo.InternalBackend;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using Pelberia.Common;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Pelberia.Common.Undo;
using Pelberia.UnityHost;
using Synergy.CsharpUtil.AsyncHelpers;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// The procedure player's jobs through its scripts: a procedure file is read, set up in a player
    /// and played step by step; the player loop runs the steps' operation handlers.
    /// </summary>
    public class ProcedureJobsTests : IDisposable
    {
        /// <summary>
        /// Both steps wait 30 seconds, so the player stays on a step until a test moves it on. The
        /// edit tests address the second step's ID and the first step's Duration by these
        /// positions.
        /// </summary>
        private const string ProcedureJson = @"{
  ""Title"": ""Pump check"",
  ""ID"": ""pump-check"",
  ""Languages"": [ { ""Locale"": ""en_us"" } ],
  ""StepGroups"": [ { ""ID"": ""Check"", ""Steps"": [
    { ""ID"": ""Wait for the pump"", ""Operations"": [ { ""Type"": ""Wait"", ""WaitFor"": ""Duration"", ""Duration"": 30 } ] },
    { ""ID"": ""Let it settle"", ""Operations"": [ { ""Type"": ""Wait"", ""WaitFor"": ""Duration"", ""Duration"": 30 } ] }
  ] } ]
}";

        /// <summary>
        /// Every state this instance publishes or picks up from a manager, kept so Dispose can
        /// unpublish it and no singleton is left for the next test.
        /// </summary>
        private readonly List<Synergy.StateManager.StateHolderBase> _states = new List<Synergy.StateManager.StateHolderBase>();
        /// <summary>
        /// A fresh folder for each test instance, holding the procedure file and any video files.
        /// The "N" format gives 32 hex digits without dashes. Dispose deletes it with its contents.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "procedure-jobs-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void AProcedureReadFromItsFileIsPlayedStepByStepToItsEnd()
        {
            var player = LoadedPlayer();
            // Setup alone does not start the procedure. IsStarted becomes true only after play.
            Assert.False(player.State.IsStarted.Value);

            // Play starts the first step, whose wait runs until the user moves on.
            player.UserPlayProcedure();
            Assert.True(PlayerLoop.Run(() => player.State.IsStarted.Value));
            // StepIndex is zero-based, so 0 is "Wait for the pump".
            Assert.Equal(0, player.State.StepIndex.Value);
            Assert.False(player.State.IsCompleted.Value);

            player.UserNextStep();
            // Next leaves the first step without waiting out its 30 seconds.
            Assert.True(PlayerLoop.Run(() => player.State.StepIndex.Value == 1));
            Assert.False(player.State.IsCompleted.Value);

            // Next on the last step completes it, and the procedure is done.
            player.UserNextStep();
            Assert.True(PlayerLoop.Run(() => player.State.IsCompleted.Value));
            // Completion keeps the index on the last step, 1, rather than moving past the end.
            Assert.Equal(1, player.State.StepIndex.Value);
        }

        [Fact]
        public void AnAnimationStepOnAModelWithoutItsClipEndsInsteadOfHanging()
        {
            var player = LoadedPlayer();
            // The model's animation has no default clip, and the timed step names none.
            var model = new GameObject("Pump");
            // A bare Animation component with no clips added.
            var animation = model.AddComponent<UnityEngine.Animation>();
            var ended = false;
            // A one-second duration is asked for with no clip. The step counts as ended only once
            // the callback sets the flag.
            AnimationController.Setup(model, new AnimationConfigurationAction { Duration = 1f }, player, CancellationToken.None, animation, false, () => ended = true);
            // Three seconds covers the one-second duration plus frames. A hang would leave the
            // flag false and fail the assert.
            Assert.True(PlayerLoop.Run(() => ended, 3f));
        }

        [Fact]
        public void AStepsNameChangedInTheJsonEditorIsUndoneAndRedone()
        {
            var (editor, viewer) = EditedProcedure();
            var manager = editor.ManagerState.ProcedureManager;
            var procedure = viewer.GetProcedure();
            var undo = editor.UndoStack;

            // An address runs through property names and list indices as strings: step group 0,
            // its step 1, that step's ID.
            var name = new List<string> { "StepGroups", "0", "Steps", "1", "ID" };
            // RecordAndPerformAction both changes the procedure object and pushes the record, so
            // the undo below has something to reverse.
            undo.RecordAndPerformAction(new SetActionRecord(undo, name, "Let the pump settle", typeof(string)));
            Assert.Equal("Let the pump settle", procedure.StepGroups[0].Steps[1].ID);

            undo.UserUndo();
            Assert.Equal("Let it settle", procedure.StepGroups[0].Steps[1].ID);
            // With the only change undone, the stack reports itself as not dirty.
            Assert.False(undo.IsDirty);

            undo.UserRedo();
            Assert.Equal("Let the pump settle", procedure.StepGroups[0].Steps[1].ID);

            // Saved to its file, the procedure opens again with the change.
            var save = manager.SaveToLocalFile();
            // Saving runs as a task. Frames pass until it completes, and its result must be
            // success with no error.
            Assert.True(PlayerLoop.Run(() => save.IsCompleted));
            Assert.Equal((true, null), save.Result);
            // Reading the file back from the viewer's path shows that the redone name, not the
            // loaded one, was written.
            var reopened = ProcedureFileUtils.LoadProcedure(viewer.State.EditorProcedureFilePath.Value);
            Assert.True(PlayerLoop.Run(() => reopened.IsCompleted));
            // Item1 of the load result is the procedure. LoadedPlayer reads the second item as the
            // load error.
            Assert.Equal("Let the pump settle", reopened.Result.Item1.StepGroups[0].Steps[1].ID);
        }

        [Fact]
        public void AValueOfTheWrongKindTypedIntoTheJsonEditorIsRefusedAndARightOneTakenAndUndone()
        {
            var (editor, viewer) = EditedProcedure();
            // Edited only (as a locked viewer is), the editor opens its windows from the start scene's window prefabs, the
            // procedure in the main window.
            editor.ManagerState.ProcedureEditMode.Set(ProcedureManagerState.EditMode.EditOnly);
            // The procedure manager lets the windows update once a user has signed in, which none does here.
            JsonEditorManager.UpdateAllowedFunc = null;
            // The returned task is discarded, and the windows are waited for through frames below.
            _ = editor.ShowProcedureWindows();
            var windows = ScenePlayer.Find("UI2D/ProcedureEditor").GetComponent<JsonEditorManager>();
            JsonWindow main = null;
            // The main window can exist before its frame tracks the procedure, so both are waited
            // for.
            Assert.True(PlayerLoop.Run(() => (main = windows.GetWindowFromId("MAIN")) != null && main.ActiveFrame?.Tracker != null));

            // The first step's wait is scrolled to, and its duration shows as a line with an input field.
            var duration = new List<string> { "StepGroups", "0", "Steps", "0", "Operations", "0", "Duration" };
            // The out values give the tracker and a value that is passed, with the tracker's
            // height, to SetScrollHeight to bring the line into view.
            Assert.True(main.ActiveFrame.TryGetTrackerFromAddress(duration, out var tracker, out var above, true));
            main.ActiveFrame.SetScrollHeight(above, tracker.Height);
            main.RequestLayout();
            DisplaySimpleLine line = null;
            // After the scroll and the layout request, all DisplaySimpleLine objects are searched
            // each frame for the one bound to this tracker.
            Assert.True(PlayerLoop.Run(() => (line = UnityEngine.Object.FindObjectsOfType<DisplaySimpleLine>().FirstOrDefault(l => l.Tracker == tracker)) != null));
            var input = line.GetComponentInChildren<TMPro.TMP_InputField>(true);
            // The operation object the field edits, read directly to check its value after each
            // edit.
            var wait = (WaitOperation)viewer.GetProcedure().StepGroups[0].Steps[0].Operations[0];
            // Typing is mimicked by selecting the field, setting its text and deselecting it, then
            // letting a frame pass before the value is checked.
            void Type(string text)
            {
                input.OnSelect(new UnityEngine.EventSystems.BaseEventData(null));
                input.text = text;
                input.OnDeselect(new UnityEngine.EventSystems.BaseEventData(null));
                PlayerLoop.RunFrame();
            }

            // Text that is not a number leaves the duration at its loaded 30.
            Type("half a minute");
            Assert.Equal(30f, wait.Duration);
            Type("45");
            Assert.Equal(45f, wait.Duration);
            // A single undo returns to 30, so only the accepted edit to 45 was on the stack.
            editor.UndoStack.UserUndo();
            Assert.Equal(30f, wait.Duration);
        }

        [Fact]
        public void CutWhileTypingInAFieldAfterAStepWasCopiedLeavesTheProcedureAsItIs()
        {
            var (editor, viewer) = EditedProcedure();
            // Set up as in the previous test: edit-only mode, and window updates not gated on a
            // sign-in.
            editor.ManagerState.ProcedureEditMode.Set(ProcedureManagerState.EditMode.EditOnly);
            JsonEditorManager.UpdateAllowedFunc = null;
            _ = editor.ShowProcedureWindows();
            var windows = ScenePlayer.Find("UI2D/ProcedureEditor").GetComponent<JsonEditorManager>();
            JsonWindow main = null;
            Assert.True(PlayerLoop.Run(() => (main = windows.GetWindowFromId("MAIN")) != null && main.ActiveFrame?.Tracker != null));

            // The second step is copied.
            var step = new List<string> { "StepGroups", "0", "Steps", "1" };
            Assert.True(main.ActiveFrame.TryGetTrackerFromAddress(step, out var stepTracker, out _, true));
            // The copy makes a step available to paste before the cut below.
            main.CopyCutPaste.Copy(stepTracker);

            // Then the first wait's duration field is typed in, and cut is pressed there.
            var duration = new List<string> { "StepGroups", "0", "Steps", "0", "Operations", "0", "Duration" };
            Assert.True(main.ActiveFrame.TryGetTrackerFromAddress(duration, out var tracker, out var above, true));
            main.ActiveFrame.SetScrollHeight(above, tracker.Height);
            main.RequestLayout();
            DisplaySimpleLine line = null;
            Assert.True(PlayerLoop.Run(() => (line = UnityEngine.Object.FindObjectsOfType<DisplaySimpleLine>().FirstOrDefault(l => l.Tracker == tracker)) != null));
            // Selecting the input field puts the line into typing. No text is changed.
            line.GetComponentInChildren<TMPro.TMP_InputField>(true).OnSelect(new UnityEngine.EventSystems.BaseEventData(null));
            // Cut is given whatever the window manager holds as selected while the field is being
            // typed in.
            main.CopyCutPaste.Cut(windows.CurrentlySelectedItem);

            var procedure = viewer.GetProcedure();
            // The cut leaves both steps in place, the first step with its single operation and its
            // 30-second duration unchanged.
            Assert.Equal(2, procedure.StepGroups[0].Steps.Count);
            Assert.Single(procedure.StepGroups[0].Steps[0].Operations);
            Assert.Equal(30f, ((WaitOperation)procedure.StepGroups[0].Steps[0].Operations[0]).Duration);
        }

        /// <summary>The start scene's procedure editor with the procedure file opened in a space in edit mode.</summary>
        private (ProcedureEditor, ProcedureViewer) EditedProcedure()
        {
            // In edit mode the procedure manager makes the loaded viewer current and the start scene's editor sets its procedure up.
            // The states an earlier start left published go, so the editor takes this start's.
            UnPublishStartStates();
            // Starting the backend, clearing leftovers and loading the start scene come after the
            // unpublish, so the scene's managers publish new states.
            XrBackend.Start();
            StartTests.ClearLeftovers();
            ScenePlayer.LoadStartScene();
            var editor = ScenePlayer.Find("UI2D/ProcedureEditor").GetComponent<ProcedureEditor>();
            // Waits until the setup script points at this scene's editor, its manager state exists
            // and the user state asks for a username and password. At that point the start has
            // settled with no user signed in.
            Assert.True(PlayerLoop.Run(() => CommonSetupScript.StaticReference.ProcedureEditor == editor && editor.ManagerState != null &&
                SynergyStateManager.GetSingleton<SynergyUserState>().UserLoginState.Value == SynergyUserState.LoginState.PromptForUsernameAndPassword));
            var manager = editor.ManagerState.ProcedureManager;
            var viewer = ProcedureFileViewer();
            // Waits one frame, then changes to edit mode, creates the space and hands over the
            // loaded viewer, in that order.
            IEnumerator OpenInASpace()
            {
                yield return null;
                manager.ChangeProcedureMode(ProcedureManagerState.Mode.Edit);
                _ = CommonSetupScript.StaticReference.ContentSpaceManager.CreateContentSpace(null, "Pump room");
                _ = manager.LoadedProcedure(viewer);
            }
            // The viewer hosts the coroutine, so it runs in the frames pumped below.
            viewer.StartCoroutine(OpenInASpace());
            // An undo stack and a live player together show that the editor has taken up the
            // loaded procedure.
            Assert.True(PlayerLoop.Run(() => editor.UndoStack != null && editor.CurrentLivePlayer != null));
            return (editor, viewer);
        }

        [Fact]
        public void TheObjectListRebuiltUnderTheHoveredRowLeavesNoObjectHighlighted()
        {
            var (editor, _) = EditedProcedure();
            // The edit highlights of the player, as the viewer prefab holds them.
            var highlights = editor.CurrentLivePlayer.gameObject.AddComponent<EditHighlighting>();
            highlights.ObjectFocus = new Pelberia.Common.Highlighting.HighlightSetting();
            highlights.Init(editor.CurrentLivePlayer.gameObject.AddComponent<Pelberia.Common.Highlighting.HighlightSettings>());
            Set(editor.CurrentLivePlayer, "_editHighlights", highlights);
            RuntimeInfoBarContentEntry Row(GameObject tracked)
            {
                var go = new GameObject("ContentEntry");
                // Each row stays inactive while its private fields are set, so any Awake or
                // OnEnable it has runs with a complete row.
                go.SetActive(false);
                var row = go.AddComponent<RuntimeInfoBarContentEntry>();
                Set(row, "_foldoutToggle", new GameObject("Foldout").AddComponent<UnityEngine.UI.Toggle>());
                Set(row, "_trackedObject", tracked);
                Set(row, "_procedureEditor", editor);
                go.SetActive(true);
                return row;
            }
            var pump = new GameObject("Pump");
            var valve = new GameObject("Valve");
            var pumpRow = Row(pump);
            var valveRow = Row(valve);
            // Hovering, even with no event data, highlights the pump.
            pumpRow.OnPointerEnter(null);
            Assert.Contains(pump, editor.CurrentLivePlayer.EditHighlights.HighlightedObjects);

            // The rebuild destroys the rows in list order, the valve's before the hovered pump's.
            UnityEngine.Object.Destroy(valveRow.gameObject);
            // A frame between the two destroys lets the first destruction take effect before the
            // second.
            PlayerLoop.RunFrame();
            UnityEngine.Object.Destroy(pumpRow.gameObject);
            PlayerLoop.RunFrame();
            // Once the hovered row is gone no object stays highlighted, even though the valve's
            // row went first.
            Assert.Empty(editor.CurrentLivePlayer.EditHighlights.HighlightedObjects);
        }

        [Fact]
        public void TheEditedViewerGoneWithItsPlayersModeChangeLeavesTheEditorWithoutALivePlayer()
        {
            var (editor, viewer) = EditedProcedure();
            var player = editor.CurrentLivePlayer;
            // Exceptions logged while the block runs are collected and must be none.
            var exceptions = StartTests.LoggedWhile(() =>
            {
                // The player leaves its procedure and the viewer is unloaded in one change.
                SynergyStateManager.CallbackAsOne(() =>
                {
                    // Within the group, the mode is set before the unload.
                    player.State.Mode.Set(ProcedurePlayerMode.TransitioningOutgoing);
                    editor.ManagerState.ProcedureManager.UnloadedProcedure(viewer);
                });
                PlayerLoop.RunFrame();
            }, LogType.Exception);
            Assert.Empty(exceptions);
            // The editor drops the live player rather than keeping one whose viewer was unloaded.
            Assert.Null(editor.CurrentLivePlayer);
        }

        [Fact]
        public void JumpingToAStepIsRefusedWhileJumpModeIsOff()
        {
            var player = LoadedPlayer();
            player.UserPlayProcedure();
            Assert.True(PlayerLoop.Run(() => player.State.IsStarted.Value));

            // With jump mode off, the request for step 1 is ignored.
            player.ChangeJumpMode(false);
            player.UserSetAbsoluteStep(1);
            // Run's result is not asserted: nothing should happen, and 0.3 seconds of frames give
            // any late change time to show.
            PlayerLoop.Run(null, 0.3f);
            Assert.Equal(0, player.State.StepIndex.Value);

            player.ChangeJumpMode(true);
            // The same request is honoured once jump mode is on.
            player.UserSetAbsoluteStep(1);
            Assert.True(PlayerLoop.Run(() => player.State.StepIndex.Value == 1));
        }

        [Fact]
        public void PreviousFromTheCompletedProcedureGoesBackToItsLastStepAndThenToTheOneBefore()
        {
            var player = LoadedPlayer();
            player.UserPlayProcedure();
            Assert.True(PlayerLoop.Run(() => player.State.IsStarted.Value));
            player.UserNextStep();
            Assert.True(PlayerLoop.Run(() => player.State.StepIndex.Value == 1));
            player.UserNextStep();
            Assert.True(PlayerLoop.Run(() => player.State.IsCompleted.Value));

            // The task from UserPreviousStep is discarded, and its effect is waited for through
            // frames.
            _ = player.UserPreviousStep();
            // From completion, the first previous reopens the last step, index 1, rather than
            // going to 0.
            Assert.True(PlayerLoop.Run(() => !player.State.IsCompleted.Value && player.State.StepIndex.Value == 1));

            // Going back leaves the last step's 30 s wait at once.
            _ = player.UserPreviousStep();
            // Three seconds is far below the 30-second wait, so reaching index 0 in time shows the
            // wait was left rather than run out.
            Assert.True(PlayerLoop.Run(() => player.State.IsStarted.Value && player.State.StepIndex.Value == 0, 3f));
            Assert.False(player.State.IsCompleted.Value);
        }

        [Fact]
        public void AnOlderProcedureWithAStepWithoutOperationsIsUpgradedToTheNewestFormat()
        {
            // A template of the event groups' format, as a new procedure cloned from it reads it: its note step has no operations.
            var procedure = ProcedureFileUtils.DeserializeProcedure(System.Text.Encoding.UTF8.GetBytes(@"{
  ""Title"": ""Pump check"", ""ID"": ""pump-check"", ""InternalFormatCount"": 5, ""EventGroups"": [],
  ""StepGroups"": [ { ""ID"": ""Check"", ""Steps"": [
    { ""ID"": ""Note"", ""Operations"": null },
    { ""ID"": ""Wait for the pump"", ""Operations"": [ { ""Type"": ""Wait"", ""WaitFor"": ""Duration"", ""Duration"": 30 } ] }
  ] } ]
}"));

            // Upgrading to the current maximum version must raise InternalFormatCount from 5 to
            // the current internal target.
            ProcedureVersioningUtils.UpgradeToAtLeast(procedure, ProcedureVersioningUtils.CurrentMaxVersion);
            Assert.Equal(ProcedureVersioningUtils.GetCurrentInternalTarget(), procedure.InternalFormatCount);
            // The second step's operation is still read as a WaitOperation, with the step without
            // operations ahead of it.
            Assert.IsType<WaitOperation>(procedure.StepGroups[0].Steps[1].Operations[0]);
        }

        [Fact]
        public void AVideoStepBegunOnAnotherVideoOfTheScreenWhileTheLastStillPlaysStopsTheLastOneAtItsEnd()
        {
            // Runs before the videos are made, since each video carries a
            // PlatformVideoVolumeChanger.
            PcPlatformSetup();
            var player = LoadedPlayer();
            var screen = new GameObject("Screen");
            // Earlier lasts 30 seconds and later 20, as written into their headers.
            var earlier = Video("Earlier", 30);
            var later = Video("Later", 20);
            var completed = 0;
            // The earlier step's callback counts calls. The two setups differ in the video, the
            // flag passed (false here, true below) and the callback.
            ProcedureVideoController.Setup(screen, earlier, new PlayVideoConfigurationAction(), player, CancellationToken.None, false, () => completed++);
            Assert.True(PlayerLoop.Run(() => earlier.IsPlaying));

            // Set up on the same screen while the earlier video still plays.
            ProcedureVideoController.Setup(screen, later, new PlayVideoConfigurationAction(), player, CancellationToken.None, true, () => { });
            // The earlier step completed exactly once, within the second setup call, and its video
            // was stopped at its 30-second end.
            Assert.Equal(1, completed);
            Assert.False(earlier.IsPlaying);
            Assert.Equal(30, earlier.CurrentTimeInSeconds);
        }

        /// <summary>The app's platform setup as the start scene holds it, on a PC in a space.</summary>
        private void PcPlatformSetup()
        {
            var setup = new GameObject("PlatformSpecificSetup");
            // The object stays inactive while the private platform fields are set, so the
            // component has them when it is activated.
            setup.SetActive(false);
            var platform = setup.AddComponent<PlatformSpecificSetup>();
            Set(platform, "_platform", PlatformState.Type.Pc);
            Set(platform, "_initialPlatformSubState", PlatformState.SubState.Space);
            setup.SetActive(true);
            // The component's static state is recorded so that Dispose unpublishes it.
            _states.Add(PlatformSpecificSetup.State);
        }

        /// <summary>A video of the given seconds in the procedure's folder, with the volume its platform gives it.</summary>
        private FileVideoController Video(string name, byte seconds)
        {
            // An MP4 header whose movie header ("mvhd") has a time scale of 1 and the seconds as its duration.
            var file = Path.Combine(_folder, name + ".mp4");
            // Forty bytes, with the four-character box type written at offset 4. Seconds is a
            // byte, so a video here lasts at most 255 seconds.
            var header = new byte[40];
            System.Text.Encoding.ASCII.GetBytes("mvhd").CopyTo(header, 4);
            header[23] = 1;
            header[27] = seconds;
            File.WriteAllBytes(file, header);

            var video = new GameObject(name);
            video.SetActive(false);
            var controller = video.AddComponent<FileVideoController>();
            controller.URL = "file://" + file;
            // The volume changer is pointed at this controller through its private field while the
            // object is still inactive.
            Set(video.AddComponent<PlatformVideoVolumeChanger>(), "_videoController", controller);
            video.SetActive(true);
            return controller;
        }

        /// <summary>The procedure file read and set up in a player, as a space with the procedure leaves it.</summary>
        private ProcedurePlayer LoadedPlayer()
        {
            // Pc in a Space, a fresh user state and a manager state in Normal mode are published
            // and recorded for Dispose.
            Publish(new PlatformState(PlatformState.Type.Pc, PlatformState.SubState.Space));
            Publish(new SynergyUserState());
            Publish(new ProcedureManagerState()).ProcedureMode.Set(ProcedureManagerState.Mode.Normal);
            // The space the procedure is in: its manager publishes the space's states.
            var managers = new GameObject("Managers");
            managers.AddComponent<ContentSpaceManager>().Init();
            // These two singletons are fetched after Init and recorded so that Dispose unpublishes
            // them.
            _states.Add(SynergyStateManager.GetSingleton<ContentSpaceManagerState>());
            _states.Add(SynergyStateManager.GetSingleton<ProcedureActiveState>());
            var viewer = ProcedureFileViewer();

            // Loading goes through the viewer's file path, the same file the editor tests open.
            var load = ProcedureFileUtils.LoadProcedure(viewer.State.EditorProcedureFilePath.Value);
            Assert.True(PlayerLoop.Run(() => load.IsCompleted));
            var (procedure, loadError, _) = load.Result;
            Assert.Null(loadError);
            // A WaitOperation here shows that the operations were read as their concrete type.
            Assert.IsType<WaitOperation>(procedure.StepGroups[0].Steps[1].Operations[0]);

            var player = viewer.GetProcedurePlayer();
            // Setup is asynchronous. Its result pairs success with an error that must be null.
            var setup = player.SetupAsync(procedure, viewer.State, CancellationToken.None, false);
            Assert.True(PlayerLoop.Run(() => setup.IsCompleted));
            Assert.Equal((true, null), setup.Result);
            return player;
        }

        /// <summary>The procedure's viewer as its setup in a space leaves it: its file, and its player beside it.</summary>
        private ProcedureViewer ProcedureFileViewer()
        {
            // An anchor alignment state is published and recorded before the viewer is built.
            Publish(new AnchorAlignmentState());
            Directory.CreateDirectory(_folder);
            // The file name matches the original file name given in the viewer's file info below.
            var file = Path.Combine(_folder, "pump-check.sxrp");
            File.WriteAllText(file, ProcedureJson);

            // The editor's handlers find the viewer on its root.
            var root = new GameObject("ViewerRoot");
            var viewerRoot = root.AddComponent<ViewerRoot>();
            // The viewer's flags, which its language list's choices show.
            root.AddComponent<LocalizedFlagLibrary>();
            var player = root.AddComponent<ProcedurePlayer>();
            var viewer = root.AddComponent<ProcedureViewer>();
            // The viewer's private references are filled in as its prefab holds them: root, file
            // info, player, text, panel and manager state.
            Set(viewer, "_viewerRoot", viewerRoot);
            Set(viewer, "_fileInfo", new BackendFileInfo { originalFileName = "pump-check.sxrp" });
            Set(viewer, "_procedurePlayer", player);
            Set(viewer, "_text", root.AddComponent<TMPro.TextMeshProUGUI>());
            // The panel is parented to the root without keeping its world position and gets a
            // separate canvas object.
            var panel = new GameObject("Panel").AddComponent<ProcedureUI>();
            panel.transform.SetParent(root.transform, false);
            Set(panel, "_canvasGameObject", new GameObject("Canvas"));
            Set(viewer, "_procedureUI", panel);
            // The manager state is whichever one is published at this point: LoadedPlayer's own,
            // or the start scene's in EditedProcedure.
            Set(viewer, "_procedureManagerState", SynergyStateManager.GetSingleton<ProcedureManagerState>());
            // The player is initialised against the viewer before the viewer's state is created.
            player.Init(viewer, null);
            // Opened from its file, the procedure's languages are read from the folder beside it.
            viewer.State = new ProcedureViewerState(viewer);
            viewer.State.EditorProcedureFolder.Set(_folder);
            viewer.State.EditorProcedureFilePath.Set(file);
            return viewer;
        }

        public void Dispose()
        {
            // Every root object, inactive ones included, is destroyed. Unity carries out Destroy
            // at the end of the frame, so one frame is run before the states go.
            foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null))
            {
                UnityEngine.Object.Destroy(root.gameObject);
            }
            PlayerLoop.RunFrame();
            // States are unpublished only after that frame.
            foreach (var state in _states)
            {
                state.UnPublish();
            }
            UnPublishStartStates();
            if (Directory.Exists(_folder))
            {
                // The recursive delete removes the procedure and video files along with the
                // folder.
                Directory.Delete(_folder, true);
            }
        }

        private static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            FieldInfo info = null;
            // Walks from the runtime type up through its base types, since GetField with NonPublic
            // does not return private fields declared on a base class. If no type declares the
            // field, info stays null and SetValue throws a NullReferenceException.
            while (info == null && type != null)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                type = type.BaseType;
            }
            info.SetValue(target, value);
        }

        /// <summary>The managers' states a start publishes, which outlive its scene.</summary>
        internal static void UnPublishStartStates()
        {
            // Called before a start and in Dispose, so each test finds none of these singletons
            // left over.
            UnPublishAll<ProcedureManagerState>();
            UnPublishAll<SynergyUserState>();
            UnPublishAll<ContentSpaceManagerState>();
        }

        private static void UnPublishAll<T>() where T : Synergy.StateManager.StateHolderBase
        {
            // Removes every published state of the type one at a time. The loop ends once the
            // lookup gives null.
            while (SynergyStateManager.GetSingleton<T>(false) is { } state)
            {
                state.UnPublish();
            }
        }

        /// <summary>
        /// Returns the state so the caller can keep setting it up, as LoadedPlayer does with
        /// ProcedureMode.
        /// </summary>
        private T Publish<T>(T state) where T : Synergy.StateManager.StateHolderBase
        {
            state.Publish();
            _states.Add(state);
            return state;
        }
    }
}
