using System;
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
        private const string ProcedureJson = @"{
  ""Title"": ""Pump check"",
  ""ID"": ""pump-check"",
  ""Languages"": [ { ""Locale"": ""en_us"" } ],
  ""StepGroups"": [ { ""ID"": ""Check"", ""Steps"": [
    { ""ID"": ""Wait for the pump"", ""Operations"": [ { ""Type"": ""Wait"", ""WaitFor"": ""Duration"", ""Duration"": 30 } ] },
    { ""ID"": ""Let it settle"", ""Operations"": [ { ""Type"": ""Wait"", ""WaitFor"": ""Duration"", ""Duration"": 30 } ] }
  ] } ]
}";

        private readonly List<Synergy.StateManager.StateHolderBase> _states = new List<Synergy.StateManager.StateHolderBase>();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "procedure-jobs-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void AProcedureReadFromItsFileIsPlayedStepByStepToItsEnd()
        {
            var player = LoadedPlayer();
            Assert.False(player.State.IsStarted.Value);

            // Play starts the first step, whose wait runs until the user moves on.
            player.UserPlayProcedure();
            Assert.True(PlayerLoop.Run(() => player.State.IsStarted.Value));
            Assert.Equal(0, player.State.StepIndex.Value);
            Assert.False(player.State.IsCompleted.Value);

            player.UserNextStep();
            Assert.True(PlayerLoop.Run(() => player.State.StepIndex.Value == 1));
            Assert.False(player.State.IsCompleted.Value);

            // Next on the last step completes it, and the procedure is done.
            player.UserNextStep();
            Assert.True(PlayerLoop.Run(() => player.State.IsCompleted.Value));
            Assert.Equal(1, player.State.StepIndex.Value);
        }

        [Fact]
        public void AStepsNameChangedInTheJsonEditorIsUndoneAndRedone()
        {
            // The editor's records take the window setup of the procedure editor that the setup script found.
            ScenePlayer.LoadStartScene();
            Assert.True(PlayerLoop.Run(() => CommonSetupScript.StaticReference?.ProcedureEditor != null));
            var procedure = Procedure.DeserializeProcedure(ProcedureJson);
            var undo = new UndoStack(procedure, Procedure.GetProcedureDeserializeSettings(), new AsyncActorBlocker());

            var name = new List<string> { "StepGroups", "0", "Steps", "1", "ID" };
            undo.RecordAndPerformAction(new SetActionRecord(undo, name, "Let the pump settle", typeof(string)));
            Assert.Equal("Let the pump settle", procedure.StepGroups[0].Steps[1].ID);

            undo.UserUndo();
            Assert.Equal("Let it settle", procedure.StepGroups[0].Steps[1].ID);
            Assert.False(undo.IsDirty);

            undo.UserRedo();
            Assert.Equal("Let the pump settle", procedure.StepGroups[0].Steps[1].ID);
        }

        [Fact]
        public void JumpingToAStepIsRefusedWhileJumpModeIsOff()
        {
            var player = LoadedPlayer();
            player.UserPlayProcedure();
            Assert.True(PlayerLoop.Run(() => player.State.IsStarted.Value));

            player.ChangeJumpMode(false);
            player.UserSetAbsoluteStep(1);
            PlayerLoop.Run(null, 0.3f);
            Assert.Equal(0, player.State.StepIndex.Value);

            player.ChangeJumpMode(true);
            player.UserSetAbsoluteStep(1);
            Assert.True(PlayerLoop.Run(() => player.State.StepIndex.Value == 1));
        }

        /// <summary>The procedure file read and set up in a player, as a space with the procedure leaves it.</summary>
        private ProcedurePlayer LoadedPlayer()
        {
            Publish(new PlatformState(PlatformState.Type.Pc, PlatformState.SubState.Space));
            Publish(new SynergyUserState());
            Publish(new AnchorAlignmentState());
            Publish(new ProcedureManagerState()).ProcedureMode.Set(ProcedureManagerState.Mode.Normal);
            // The space the procedure is in: its manager publishes the space's states.
            var managers = new GameObject("Managers");
            managers.AddComponent<ContentSpaceManager>().Init();
            _states.Add(SynergyStateManager.GetSingleton<ContentSpaceManagerState>());
            _states.Add(SynergyStateManager.GetSingleton<ProcedureActiveState>());
            Directory.CreateDirectory(_folder);
            var file = Path.Combine(_folder, "pump-check.sxrp");
            File.WriteAllText(file, ProcedureJson);

            var load = ProcedureFileUtils.LoadProcedure(file);
            Assert.True(PlayerLoop.Run(() => load.IsCompleted));
            var (procedure, loadError, _) = load.Result;
            Assert.Null(loadError);
            Assert.IsType<WaitOperation>(procedure.StepGroups[0].Steps[1].Operations[0]);

            // The procedure's viewer as its setup in a space leaves it: its file, and its player beside it.
            var root = new GameObject("ViewerRoot");
            var viewerRoot = root.AddComponent<ViewerRoot>();
            var procedureObject = new GameObject("Procedure");
            procedureObject.transform.SetParent(root.transform, false);
            var player = procedureObject.AddComponent<ProcedurePlayer>();
            var viewer = procedureObject.AddComponent<ProcedureViewer>();
            Set(viewer, "_viewerRoot", viewerRoot);
            Set(viewer, "_fileInfo", new BackendFileInfo { originalFileName = "pump-check.sxrp" });
            Set(viewer, "_procedurePlayer", player);
            player.Init(viewer, null);
            // Opened from its file, the procedure's languages are read from the folder beside it.
            var viewerState = new ProcedureViewerState(viewer);
            viewerState.EditorProcedureFolder.Set(_folder);
            var setup = player.SetupAsync(procedure, viewerState, CancellationToken.None, false);
            Assert.True(PlayerLoop.Run(() => setup.IsCompleted));
            Assert.Equal((true, null), setup.Result);
            return player;
        }

        public void Dispose()
        {
            foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null))
            {
                UnityEngine.Object.Destroy(root.gameObject);
            }
            PlayerLoop.RunFrame();
            foreach (var state in _states)
            {
                state.UnPublish();
            }
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        private static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            FieldInfo info = null;
            while (info == null && type != null)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                type = type.BaseType;
            }
            info.SetValue(target, value);
        }

        private T Publish<T>(T state) where T : Synergy.StateManager.StateHolderBase
        {
            state.Publish();
            _states.Add(state);
            return state;
        }
    }
}
