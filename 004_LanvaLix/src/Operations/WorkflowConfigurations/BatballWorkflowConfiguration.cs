using LanvaLix.Operations.WorkflowConfigurations;

namespace LanvaLix.Operations.WorkflowConfigurations;

/// <summary>
/// Represents the workflow configuration for the Batball.
/// </summary>
public class BatballWorkflowConfiguration : ApiEntity
{
    /// <summary>
    /// Gets or sets the type of the entity associated with this workflow configuration.
    /// </summary>
    public WorkflowEntityType EntityType { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier for the entity to which this workflow configuration applies.
    /// </summary>
    public string EntityId { get; set; }

    /// <summary>
    /// Gets or sets the Batball logger cascading configuration with each setting as nullable.
    /// </summary>
    public BatballLoggerTeamNullableConfiguration Configuration { get; set; }
}
