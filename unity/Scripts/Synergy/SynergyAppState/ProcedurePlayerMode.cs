namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The procedure player's mode, in the order a procedure is loaded and played: scripts compare
    /// with &lt; and &gt;= (e.g. "below TransitioningIncoming" while the next one loads).
    /// </summary>
    public enum ProcedurePlayerMode
    {
        Uninitialized,
        ERROR,
        TransitioningOutgoing,
        TransitioningIncoming,
        DetailedPreview,
        PostRenderFix,
        EditLocked,
        UnLocked,
        STARTED,
        Running,
    }
}
