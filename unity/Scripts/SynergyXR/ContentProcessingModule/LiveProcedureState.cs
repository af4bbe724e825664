using Synergy.StateManager;
using SynergyXR.ContentProcessingModule.ContentMetadata;

namespace SynergyXR.ContentProcessingModule
{
    /// <summary>
    /// The procedure that is live in the space: the viewer showing the procedure being worked on,
    /// or null when there is none.
    /// </summary>
    public class LiveProcedureState : StateHolder<LiveProcedureState>
    {
        public StateField<IProcedureViewer> CurrentIProcedureViewer = new StateField<IProcedureViewer>(null, nameof(CurrentIProcedureViewer));
    }
}
