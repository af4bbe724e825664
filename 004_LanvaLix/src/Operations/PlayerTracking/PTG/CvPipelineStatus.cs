/*
 * Pipeline outcome with implicit values: Failed is 0, Completed is 1.
 */
namespace LanvaLix.Operations.PlayerTracking.PTG
{
    public enum CvPipelineStatus
    {
        Failed,
        Completed
    }
}
