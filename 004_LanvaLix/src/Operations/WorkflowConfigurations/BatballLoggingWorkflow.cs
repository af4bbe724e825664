/*
 * Logging workflow levels, with Unknown at 0 as the default value.
 */
namespace LanvaLix.Operations.WorkflowConfigurations
{
    public enum BatballLoggingWorkflow
    {
        Unknown,
        NonD1College,
        D1College,
        Professional,
        MLB
    }
}
