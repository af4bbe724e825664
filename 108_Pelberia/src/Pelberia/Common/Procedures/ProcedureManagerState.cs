//-----------------------------------------------------------------------
// <summary>
//      Stores the state of the procedure system such as what project is loaded and what mode the system is in.
// </summary>
//-----------------------------------------------------------------------
using Synergy.SynergyAppState;
using Synergy.StateManager;
using SynergyXR.ContentProcessingModule;
using UnityEngine;

#pragma warning disable IDE1006 // Naming Styles

namespace Pelberia.Common.Procedures {
    /// <summary>
    /// Shared state published by ProcedureManager, which also sets the ProcedureManager reference.
    /// </summary>
    public class ProcedureManagerState : LiveProcedureState {
        public enum Mode {
            Normal,
            Edit,
        }

        /// <summary>
        /// OnEditModeChanged handles the first four values. The two upper-case values only update
        /// its last-handled mode.
        /// </summary>
        public enum EditMode : int {
            None,
            Compatibility,  // run with current state of procedure system
            TestPlay,   // only run selected over range
            EditOnly,
            EDITING_CONTENT,
            PLAYING_PROCEDURE,
        }

        public enum EProcedureContentMetadataState {
            Generating,
            Ready
        }

		public ProcedureManager ProcedureManager;
                /// <summary>
                /// Null when no viewer is current or when the current one is not a ProcedureViewer.
                /// </summary>
                public ProcedureViewer CurrentProcedureViewer => CurrentIProcedureViewer.Value as ProcedureViewer;

                public StateField<Mode> ProcedureMode = new StateField<Mode>(Mode.Normal, nameof(ProcedureMode));
                /// <summary>
                /// Defaults to Compatibility, the same mode the manager falls back to when the
                /// current procedure is unloaded.
                /// </summary>
                public StateField<EditMode> ProcedureEditMode = new StateField<EditMode>(EditMode.Compatibility, nameof(ProcedureEditMode));
                /// <summary>
                /// Read by TestPlay as both the start and the end target; (-1, -1) is the unset
                /// default.
                /// </summary>
                public StateField<StateTarget> TestPlayStateTarget = new StateField<StateTarget>(new StateTarget(-1, -1), "ProcedureTestPlayStateTarget");
                public StateField<bool> BlockMenuUI = new StateField<bool>();

                public StateField<string> ProcedureEditRootPath = new StateField<string>("");
                public StateField<bool> ProcedurePosChangedInPB = new StateField<bool>();
                /// <summary>
                /// Set by MakeCurrent together with the matching PlayerPrefs entry.
                /// </summary>
                public StateField<string> LastEditedProcedureName = new StateField<string>("");
                public StateField<SynergyXR.ContentProcessingModule.ContentMetadata.ProcedureMetadata> ProcedureMetadata = new StateField<SynergyXR.ContentProcessingModule.ContentMetadata.ProcedureMetadata>();
                /// <summary>
                /// Starts at Generating until something sets it to Ready.
                /// </summary>
                public StateField<EProcedureContentMetadataState> ProcedureContentMetadataState = new StateField<EProcedureContentMetadataState>(EProcedureContentMetadataState.Generating);
    }
}
