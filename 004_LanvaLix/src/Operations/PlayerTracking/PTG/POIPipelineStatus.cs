/*
 * Pipeline progress states numbered from 1, so the default 0 matches no named state.
 */
namespace LanvaLix.Operations.PlayerTracking.PTG
{
    public enum POIPipelineStatus
    {
        Processing = 1,
        Completed = 2,
        Failed = 3,
        /// <summary>
        /// Error is an alias of Failed, both 3, so the two compare equal.
        /// </summary>
        Error = Failed
    }
}
