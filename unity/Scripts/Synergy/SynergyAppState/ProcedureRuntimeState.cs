using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The state every running procedure has, whatever plays it: its mode.
    /// </summary>
    public class ProcedureRuntimeState : StateHolder<ProcedureRuntimeState>
    {
        public StateField<ProcedurePlayerMode> Mode = new StateField<ProcedurePlayerMode>(ProcedurePlayerMode.Uninitialized);
    }
}
