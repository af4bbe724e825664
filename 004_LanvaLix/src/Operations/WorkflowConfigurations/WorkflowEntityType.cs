/*
 * Workflow entity levels, with Unknown at 0 as the default value.
 */
namespace LanvaLix.Operations.WorkflowConfigurations
{
    public enum WorkflowEntityType
    {
        Unknown,
        League,
        Conference,
        Division,
        Competition
    }
}
