using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The procedures of the open space: whether there is one (a space holds at most one), and
    /// whether one is being played. Procedure viewers report coming and going to the handler.
    /// </summary>
    public class ProcedureActiveState : StateHolder<ProcedureActiveState>
    {
        public interface ICallbackHandler
        {
            void ProcedureViewerAdded();
            void ProcedureViewerRemoved();
        }

        public ICallbackHandler CallbackHandler;

        public StateField<bool> AnyProceduresInSpace = new StateField<bool>(false, nameof(AnyProceduresInSpace));
        public StateField<bool> ActiveProcedureInSpace = new StateField<bool>(false, nameof(ActiveProcedureInSpace));
    }
}
