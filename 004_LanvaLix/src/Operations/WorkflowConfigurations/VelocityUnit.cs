/*
 * Speed units where MPH is 0 and so the default value.
 */
namespace LanvaLix.Operations.WorkflowConfigurations
{
    public enum VelocityUnit
    {
        MPH,
        KPH
    }
}
